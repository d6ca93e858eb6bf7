/*
 * Links an effect to its display row and resolves that row from the "effect_view" master list by
 * comparing the id as a string. When no row matches, a default EffectView is returned, so callers
 * always get an object.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectViewTarget : RecordBase<EffectViewTarget> {
    public int effect_id { get; private set; }
    public int effect_view_id { get; private set; }    
    public int sort        { get; private set; }

    public EffectViewTarget(Dictionary<string, string> record) {
        effect_id      = int.Parse(record["effect_id"]);
        effect_view_id = int.Parse(record["effect_view_id"]);
        sort           = int.Parse(record["sort"]);
    }

    public EffectView GetEffectView() {
        var data = GameData.masterData.GetList("effect_view").Find (d => d["effect_view_id"] == effect_view_id.ToString());
        if (data != null) {
            return data;
        }
        else
        {
            return new EffectView();
        }
    }

    public static implicit operator EffectViewTarget(Dictionary<string, string> record) {
        return new EffectViewTarget(record);
    }
}
