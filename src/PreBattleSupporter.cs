/*
 * Shows the equipped companion on the pre-run screen: portrait, icon, names, rarity badge and up
 * to three multiplayer skill rows. Start hides the companion button when the user owns no
 * characters, and resets an equipped id that has no supporter_base row to 0. Update compares the
 * equipped id every frame and redraws through UpdateSupporter only when it changes.
 * UpdateSupporter looks up the companion's effect row, collects the views of effects 4 to 6 into
 * the skill rows, and reuses row 1 for a message when no view exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreBattleSupporter : MonoBehaviour
{
    public UISprite supporterSprite;
    public UISprite    supporterIcon;
    public GameObject  noSupporterIcon;
    public GameObject[] skillObject;
    public GameObject[] supporterName;
    public GameObject noSupporterSprite;
    public GameObject titleSprite;
    public UISprite rarityImage;
    private int supporterID        = 0;
    /// <summary>
    /// Id last drawn; Update redraws when the equipped id differs from it.
    /// </summary>
    private int beforSupporterID   = 0;
    public SupporterEffect supporterEffect;
    private Dictionary<string, object> supporterStatus;
    public GameObject supporterButton;

    // エフェクトエントリー
    private Dictionary<int,EffectBase> listEffectBaseBattle = new Dictionary<int, EffectBase>();
    private Dictionary<int, List<EffectView>> listEffectViewBattle = new Dictionary<int, List<EffectView>>();

    void Start()
    {
        List<Dictionary<string, object>> chars = GameData.userData.GetList(Api.Key.Character);
        if (chars.Count <= 0)
        {
            supporterButton.SetActive(false);
            return;
        }
        int otomoId = GameData.userData.GetInt(Api.Key.EquipCharacterID);
        var result = GameData.masterData.GetList("supporter_base").Find(delegate (Dictionary<string, string> s)
        {
            return int.Parse(s["character_id"]) == otomoId;
        });
        // An id with no master row is stored as 0, so the panel shows the no-companion state.
        if (result == null)
        {
            otomoId = 0;
            GameData.userData.Set(Api.Key.EquipCharacterID, 0);
        }
        UpdateSupporter();
        beforSupporterID = otomoId;
    }

    void Update()
    {
        int otomoId = GameData.userData.GetInt(Api.Key.EquipCharacterID);
        if (otomoId == beforSupporterID)
        {
            return;
        }
        UpdateSupporter();
        beforSupporterID = otomoId;
    }

    public void UpdateSupporter()
    {
        int otomoId       = GameData.userData.GetInt(Api.Key.EquipCharacterID);
        SupporterBase sb = null;
        UILabel nameLabel = supporterName[0].GetComponent<UILabel>();
        UILabel firstNameLabel = supporterName[1].GetComponent<UILabel>();

        // Fresh dictionaries on each redraw keep a previous companion's effects from lingering.
        this.listEffectBaseBattle = new Dictionary<int, EffectBase>();
        this.listEffectViewBattle = new Dictionary<int, List<EffectView>>();
        
        // Id 0 means no companion: every detail is hidden and the no-companion sprite and icon are
        // shown.
        if( otomoId == 0 )
        {
            supporterIcon.gameObject.SetActive(false);
            nameLabel.gameObject.SetActive(false);
            firstNameLabel.gameObject.SetActive(false);
            supporterSprite.gameObject.SetActive(false);
            titleSprite.gameObject.SetActive(false);
            rarityImage.gameObject.SetActive(false);
            noSupporterSprite.gameObject.SetActive(true);
            noSupporterIcon.SetActive(true);
            supporterEffect = null;
        }
        else
        {
            supporterIcon.gameObject.SetActive(true);
            nameLabel.gameObject.SetActive(true);
            firstNameLabel.gameObject.SetActive(true);
            supporterSprite.gameObject.SetActive(true);
            titleSprite.gameObject.SetActive(true);
            rarityImage.gameObject.SetActive(true);
            noSupporterSprite.gameObject.SetActive(false);
            noSupporterIcon.SetActive(false);
            sb = (SupporterBase)GameData.masterData.GetList("supporter_base").Find(delegate (Dictionary<string, string> s)
            {
                return int.Parse(s["character_id"]) == otomoId;
            });
            AtlasChangeSupporter.DrawSupporterId(supporterSprite.gameObject, otomoId, AtlasChangeSupporter.TYPE.Enable);
            AtlasChangeSupporter.DrawSupporterId(supporterIcon.gameObject, otomoId, AtlasChangeSupporter.TYPE.Icon);

            nameLabel.text = sb.firstname;
            firstNameLabel.text = sb.name;
            rarityImage.spriteName = this.RareImgPath( sb.rare );
        }

        // エフェクトの設定
        if (sb != null)
        {
            supporterEffect = (SupporterEffect)GameData.masterData.GetList("supporter_effect").Find(delegate (Dictionary<string, string> d)
            {
                return d["character_id"] == sb.character_id.ToString();
            });
        }

        else {
            supporterEffect = null;
        }

        var listEffectBaseAll = GameData.masterData.GetList("effect_base");

        // Only positive effect ids are looked up.
        if (this.supporterEffect != null && 0 < this.supporterEffect.effect4)
        {
            var effectId = this.supporterEffect.effect4;            
            this.listEffectBaseBattle[1] = (EffectBase)listEffectBaseAll.Find(delegate (Dictionary<string, string> d) { return d["effect_id"] == effectId.ToString(); });
            this.listEffectViewBattle[1] = this.listEffectBaseBattle[1].GetListEffectView();
        }
        if (this.supporterEffect != null && 0 < this.supporterEffect.effect5)
        {
            var effectId = this.supporterEffect.effect5;
            this.listEffectBaseBattle[2] = (EffectBase)listEffectBaseAll.Find(delegate (Dictionary<string, string> d) { return d["effect_id"] == effectId.ToString(); });
            this.listEffectViewBattle[2] = this.listEffectBaseBattle[2].GetListEffectView();

        }
        if (this.supporterEffect != null && 0 < this.supporterEffect.effect6)
        {
            var effectId = this.supporterEffect.effect6;
            this.listEffectBaseBattle[3] = (EffectBase)listEffectBaseAll.Find(delegate (Dictionary<string, string> d) { return d["effect_id"] == effectId.ToString(); });
            this.listEffectViewBattle[3] = this.listEffectBaseBattle[3].GetListEffectView();
        }

        // EffectViewのセットアップ
        int count = 1;
        foreach( var elem in this.listEffectViewBattle )
        {
            foreach( EffectView effectView in elem.Value)
            {
                if (count > 3)
                {
                    break;
                }
                var parentEffect = this.skillObject[count - 1];
                this.BattleEffectViewSetting(parentEffect, effectView);
                parentEffect.SetActive(true);                
                count++;
            }
        }

        // count2 keeps the filled row count plus one, so 1 means no view was found.
        var count2 = count;

        // EffectViewが無い場合はエフェクト無しで画像枠を消す
        for( var i = count; i < 4; i++)
        {
            var effectParent = this.skillObject[i - 1];
            var effectCategory = effectParent.transform.FindChild("SkillCategory").gameObject;
            // スキルカテゴリは非表示
            effectCategory.SetActive(false);
            // おとものエフェクトIDが無い場合、文章の表示変更がある
            if (count2 == 1 && i == 1)
            {
                // エフェクト文章
                var effectLabity = effectParent.transform.FindChild("Label").gameObject;
                // UILabelを取得
                var effectLabel = effectLabity.GetComponent<UILabel>();
                // エフェクト無し用文章
                if (this.supporterEffect != null)
                {
                    effectLabel.text = L10n.Get("みんなでランのスキルを持ってないゾ");
                }else {
                    // 所持していない場合
                    effectLabel.text = L10n.Get("おともを連れていないゾ");
                }
            }
            else {
                effectParent.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Writes the view's comment2 into the row's label and shows its category icon.
    /// </summary>
    void BattleEffectViewSetting(GameObject parentEffect, EffectView effectView)
    {
        // エフェクト説明文
        var effectLabity = parentEffect.transform.FindChild("Label").gameObject;
        // UILabelを取得
        var effectLabel = effectLabity.GetComponent<UILabel>();
        // 説明文章を追加
        effectLabel.GetComponent<UILabel>().text = effectView.comment2;

        // SkillCategoryの取得
        var effectCategory = parentEffect.transform.FindChild("SkillCategory").gameObject;
        effectCategory.gameObject.SetActive(true);
        // Spriteコンポーネント
        var spriteComponent = effectCategory.GetComponent<UISprite>();
        // アイコンを入れていく
        spriteComponent.spriteName = effectView.BattleCategoryIconSpriteName();
    }

    /// <summary>
    /// Rarities 9, 4, 3 and 2 have their own badges; every other value gets the normal badge.
    /// </summary>
    private string RareImgPath(int rare)
    {
        switch (rare)
        {
            case 9:
                return "rare_sp_jp";
            case 4:
                return "rare_ssr_jp";
            case 3:
                return "rare_sr_jp";
            case 2:
                return "rare_r_jp";
            case 5:
            case 7:
            case 8:
            default:
                return "rare_n_jp";
        }
    }
}
