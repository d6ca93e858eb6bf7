/*
 * Fills one category row. It sets a character sprite from mChar using the category's atlas index,
 * the category name with a cleared/total status, and a clear icon whose sprite the category
 * supplies. Draw is the entry point and calls the three private helpers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カテゴリ表示
/// </summary>
public class EventMissionCategoryList : MonoBehaviour
{
    public List<UIAtlas> mChar = new List<UIAtlas>();

    #region パプリックメソッド
    // カテゴリを表示
    public void Draw(EventMissionDataCategory.BaseCategory category)
    {
        this.ViewCategoryChara(category.CharaAtlasIndex(), category.CharaSpriteName());
        this.ViewCategoryInfo(category.category_name, category.cleared_count, category.setting_count);
        this.ViewCleared(category.IconClearSpriteName());
    }
    #endregion パプリックメソッド

    #region プライベートメソッド
    // カテゴリキャラを表示
    private void ViewCategoryChara(int charaAtlasIndex, string charaSpriteName)
    {
        GameObject objChar = this.transform.FindChild("Chara").gameObject;
        UISprite categoryChara = objChar.GetComponent<UISprite>();
        // mChar must have an entry at charaAtlasIndex, or the List indexer throws
        // ArgumentOutOfRangeException.
        categoryChara.atlas = this.mChar[charaAtlasIndex];
        categoryChara.spriteName = charaSpriteName;
        objChar.SetActive(true);
    }
    // クリアアイコンを表示
    private void ViewCleared(string clearSpriteName)
    {
        UISprite categoryChara = this.transform.FindChild("IconClear").GetComponent<UISprite>();
        categoryChara.spriteName = clearSpriteName;
    }
    // カテゴリ情報を表示
    private void ViewCategoryInfo(string categoryName, int clearedCnt, int totalCnt)
    {
        UILabel labelStatus = this.transform.FindChild("Status").GetComponent<UILabel>();
        // For example, 3 cleared of 9 set shows "3/9".
        labelStatus.text = string.Format("{0}/{1}", clearedCnt, totalCnt);

        UILabel labelTitle = this.transform.FindChild("Title").GetComponent<UILabel>();
        labelTitle.text = categoryName;
    }
    #endregion プライベートメソッド
}
