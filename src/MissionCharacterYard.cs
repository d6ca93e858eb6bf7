using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アトラスとかのキーワード短縮で使う。 
/// </summary>
public class MissionCharacterYard : MonoBehaviour {
    /// <summary>
    /// キャラクターのアトラス一覧
    /// </summary>
    public List<UIAtlas> mChar = new List<UIAtlas>();

    /// <summary>
    /// ミッション表示で使うアトラスだけ取り出す
    /// </summary>
    public UIAtlas GetCharaAtlas(int atlasIndex) {
        return mChar[atlasIndex];
    }

    /// <summary>
    /// Mission Category Idからアトラスインデックスを取得する。
    /// </summary>
    /// <returns>The atlas index from category identifier.</returns>
    /// <param name="categoryId">Category identifier.</param>
    public int GetAtlasIndexFromCategoryId(int categoryId) {
        // Id 0 maps straight to atlas 0 rather than going through the formula.
        if (categoryId == 0) {
            return 0;
        }
        // Groups ids by thousands after subtracting one hundred. For example, 1100 gives (11-1)/10
        // = 1, and 900 gives (9-1)/10 = 0.
        return ((categoryId/100 - 1) / 10);
    }

    /// <summary>
    /// MissionCategoryIdからIconのスプライト名を取得する。
    /// </summary>
    public string CharaSpriteName(int categoryId, bool isCleard = false) {
        if (categoryId == 0) {
            return string.Empty;
        }

        // For example, id 1100 gives "mission_chr1100_01", or "mission_chr1100_02" once cleared.
        string result = string.Format("mission_chr{0}", categoryId);

        if (!isCleard) {
            return string.Format("{0}_01", result);
        }

        return string.Format("{0}_02", result);
    }
}
