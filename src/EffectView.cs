/*
 * Describes how a skill effect is shown: its category, display factor, texts and which sprite
 * names to use. Category ids above 500 are battle variants of the base categories, and
 * ConverCategory strips that offset before every sprite lookup and before the parameter-visibility
 * test. Records are built from string rows, and the parameterless constructor gives a neutral
 * fallback view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EffectView : RecordBase<EffectView> {
    public enum Category {
        All     = 0,
        Score   = 10,
        Time    = 20,
        Guard   = 30,
        Item    = 40,
        Probability = 50,
        Special = 60,
    }
    public enum ReleaseTextType {
        Alone  = 1,
        Battle = 2,
        All    = 9,
    }
    
    public int effect_view_id { get; private set; }
    public int category_id { get; private set; }
    public int view_factor { get; private set; }
    public string comment { get; private set; }
    public string comment2 { get; private set; }
    public int release_text { get; private set; }
    public string skill_text { get; private set; }

    /// <summary>
    /// Offset separating battle category ids from base ones; GetBattleCategoryIdOver returns the
    /// same 500.
    /// </summary>
    private int BattleCategoryIdOver = 500;

    public EffectView(Dictionary<string, string> record) {
        effect_view_id = int.Parse(record["effect_view_id"]);
        category_id    = int.Parse(record["category_id"]);
        view_factor    = int.Parse(record["view_factor"]);
        comment        = record["comment"];
        comment2       = record["comment2"];
        release_text   = int.Parse(record["release_text"]);
        skill_text     = record["skill_text"];
    }

    /// <summary>
    /// Fallback used when no matching row exists; view_factor 1 keeps ViewFactor neutral, and
    /// release_text 0 matches no named release type.
    /// </summary>
    public EffectView() {
        effect_view_id = 0;
        category_id = 0;
        view_factor = 1;
        comment = String.Empty;
        comment2 = String.Empty;
        release_text = 0;
        skill_text = String.Empty;
    }

    public string BgSpriteName() {
        if (IsViewParameter()) { return "skill_bg_type1"; }
        return "skill_bg_type2";
    }
    /// <summary>
    /// Only ids strictly above 500 are reduced: 530 becomes 30 (Guard), while 500 itself stays 500
    /// and lands in each switch's default case.
    /// </summary>
    private Category ConverCategory() {
        if (category_id > BattleCategoryIdOver) {
            return (Category)(category_id - BattleCategoryIdOver);
        }
        return (Category)category_id;
    }
    public string CategorySpriteName() {
        switch (ConverCategory()) {
        case Category.Score  : return "skill_bg_score";
        case Category.Time   : return "skill_bg_time";
        case Category.Guard  : return "skill_bg_guard";
        case Category.Item   : return "skill_bg_item";
        case Category.Probability : return "skill_bg_probability" ;
        case Category.Special: return "skill_bg_special";
        default              : return "skill_bg_score";
        }
    }
    /// <summary>
    /// Uses the reduced id, so 520 and 20 both give "skillsort_jp_20".
    /// </summary>
    public string CategoryImageSpriteName() {
        return string.Format("skillsort_jp_{0}", (int)ConverCategory());
    }
    public string BattleCategoryImageSpriteName() {
        return CategoryImageSpriteName();
    }
    public string BattleCategoryIconSpriteName() {
        switch (ConverCategory()) {
        case Category.Score      : return "skill_5040";
        case Category.Time       : return "skill_time";
        case Category.Guard      : return "skill_diffence";
        case Category.Probability: return "skill_5040";
        case Category.Item       : return "skill_item";
        case Category.Special    : return "skill_special";
        default                  : return "skill_special";
        }
    }
    /// <summary>
    /// Effect view 100010 shows its parameter even when its category is Special.
    /// </summary>
    private bool IsForceViewParameter() {
        switch (effect_view_id) {
        case 100010:
            return true;
        }
        return false;
    }

    public bool IsViewParameter() {
        if (IsForceViewParameter()) { return true; }
        // Every category except Special shows the parameter, including ids that match no enum
        // value.
        return (ConverCategory() != Category.Special);
    }
    public int ViewFactor() {
        // Clamps to at least 1: 0 or -3 both give 1, and 2 gives 2.
        return (view_factor < 1) ? 1 : view_factor;
    }
    public static string GetCategoryName(Category category) {
        switch (category) {
        case Category.Score  : return L10n.Get("スコアUPスキル");
        case Category.Time   : return L10n.Get("じかんスキル");
        case Category.Guard  : return L10n.Get("ぼうぎょスキル");
        case Category.Item   : return L10n.Get("アイテムスキル");
        case Category.Probability: return L10n.Get("確率UPスキル");
        case Category.Special   : return L10n.Get("スペシャルスキル");
        // Category.All and any unlisted value get the all-skills label.
        default: return L10n.Get("ぜんぶのスキル");
        }
    }
    public static int GetBattleCategoryIdOver() {
        return 500;
    }

    public bool IsReleaseText(ReleaseTextType releaseTextType) {
        // Matches the requested type, or every type when release_text is 9 (All); for example,
        // release_text 2 matches Battle only.
        if ((release_text == (int)releaseTextType) || (release_text == (int)ReleaseTextType.All)) { 
            return true;
        }
        return false;
    }

    public static implicit operator EffectView(Dictionary<string, string> record) {
        return new EffectView(record);
    }
}
