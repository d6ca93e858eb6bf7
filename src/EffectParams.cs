/*
 * Builds per-effect parameter tables from one record whose "cosplay", "supporter", "adult" and
 * "mutate" entries are lists of rows, each row keyed by an integer id cast to EffectBase.Type.
 * Every value is read through ToString and then parsed, so a row may hold numbers or numeric
 * strings. Only "cosplay" is required; the other three tables stay empty when their key is absent.
 */
using System;
using System.Collections.Generic;

public class EffectParams : RecordBase<EffectParams> {
    public Dictionary<EffectBase.Type, Dictionary<string, float>> cosplayEffects { get; private set; }
    public Dictionary<EffectBase.Type, Dictionary<string, float>> supporterEffects { get; private set; }
    public Dictionary<EffectBase.Type, Dictionary<string, int>> adultEffects { get; private set; }
    public Dictionary<EffectBase.Type, Dictionary<string, float>> mutateEffects { get; private set; }

    public EffectParams(Dictionary<string, object> record) {
        // The "cosplay" key is read without a check, so a record lacking it throws
        // KeyNotFoundException.
        var cosplayList = (List<object>)record["cosplay"];
        cosplayEffects = new Dictionary<EffectBase.Type, Dictionary<string, float>>();
        foreach (Dictionary<string, object> cosplay in cosplayList)
        {
            var p = new Dictionary<string, float>{{"param", float.Parse(cosplay["param"].ToString())}};
            // Dictionary.Add throws ArgumentException on a repeated id, so each effect id may
            // appear only once per list; the same holds for the other three lists.
            cosplayEffects.Add((EffectBase.Type)int.Parse(cosplay["id"].ToString()), p);
        }

        supporterEffects = new Dictionary<EffectBase.Type, Dictionary<string, float>>();
        if (record.ContainsKey("supporter")) {
            var supporterList = (List<object>)record["supporter"];
            supporterEffects = new Dictionary<EffectBase.Type, Dictionary<string, float>>();
            foreach (Dictionary<string, object> supporter in supporterList)
            {
                var p = new Dictionary<string,float>{{"param", float.Parse(supporter["param"].ToString())}};
                supporterEffects.Add((EffectBase.Type)int.Parse(supporter["id"].ToString()), p);
            }
        }

        adultEffects = new Dictionary<EffectBase.Type, Dictionary<string, int>>();
        if (record.ContainsKey("adult")) {
            var adultList = (List<object>)record["adult"];
            foreach (Dictionary<string, object> adult in adultList)
            {
                // Adult rows carry four integers, and the row's "time" value is stored under the
                // name "second".
                var p = new Dictionary<string,int>
                {
                    {"param", int.Parse(adult["param"].ToString())},
                    {"second", int.Parse(adult["time"].ToString())},
                    {"adult_id", int.Parse(adult["adult_id"].ToString())},
                    {"item_id", int.Parse(adult["item_id"].ToString())},
                };
                adultEffects.Add((EffectBase.Type)int.Parse(adult["id"].ToString()), p);
            }
        }

        mutateEffects = new Dictionary<EffectBase.Type, Dictionary<string, float>>();
        if (record.ContainsKey("mutate")) {
            var mutateList = (List<object>)record["mutate"];
            foreach (Dictionary<string, object> mutate in mutateList)
            {
                var p = new Dictionary<string,float>{{"param", float.Parse(mutate["param"].ToString())}};
                mutateEffects.Add((EffectBase.Type)int.Parse(mutate["id"].ToString()), p);
            }
        }

    }

    /// <summary>
    /// Lets a raw record dictionary be assigned directly where an EffectParams is expected.
    /// </summary>
    public static implicit operator EffectParams(Dictionary<string, object> record) {
        return new EffectParams(record);
    }

}
