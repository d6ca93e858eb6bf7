/*
 * Fills the message shown when the extra mission is unlocked. It sets two labels and shows the
 * category's character, using the MissionCharacterYard on missioinCharaYard to map categoryId to
 * an atlas and a sprite name.
 */
using UnityEngine;

/// <summary>
/// エクストラミッション解放
/// </summary>
public class EventMissionExtraLabel : MonoBehaviour
{
    public GameObject missioinCharaYard;

    #region パプリックメソッド
    // 表示を行う
    public void Draw(int categoryId)
    {
        // 変数郡の取得
        GameObject objChara = this.transform.FindChild("IconChara").gameObject;
        UISprite iconChara = objChara.GetComponent<UISprite>();
        UILabel label1 = this.transform.FindChild("Label1").GetComponent<UILabel>();
        UILabel label2 = this.transform.FindChild("Label2").GetComponent<UILabel>();

        // ラベルに文字列を設定
        label1.text = L10n.Get("全ミッションビンゴおめでとう！");
        label2.text = L10n.Get("エクストラミッションがかいほうされたよ！");

        MissionCharacterYard charaYard = this.missioinCharaYard.GetComponent<MissionCharacterYard>();
        iconChara.atlas = charaYard.GetCharaAtlas(charaYard.GetAtlasIndexFromCategoryId(categoryId));
        // false is passed as the second argument here, while EventMissionListExtra passes the
        // mission's cleared state.
        iconChara.spriteName = charaYard.CharaSpriteName(categoryId, false);
        
        objChara.SetActive(true);
    }
    #endregion パブリックメソッド
}
