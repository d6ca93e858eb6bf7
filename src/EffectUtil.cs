/*
 * Lazily created singleton that holds two effect tables keyed by EffectBase.Type: plain skill
 * values and adult skill pairs. The static methods forward to the instance. Initialize must have
 * supplied both dictionaries before any query, because the query methods index them directly, and
 * Clear sets them back to null.
 */
using System;
using System.Collections.Generic;

public class EffectUtil
{
    static volatile EffectUtil instance__;
    private Dictionary<EffectBase.Type, float> skillEffect;
    private Dictionary<EffectBase.Type, AdultSkillPair> adultSkillEffect;

    private EffectUtil(){}
    
    static object syncRoot__ = new object();
    public static EffectUtil instance
    {
        get
        {
            if (instance__ == null)
            {
                lock (syncRoot__)
                {
                    // Double-checked locking on a volatile field. The inner ?? check runs again
                    // after the lock is taken, so two threads cannot both create an instance.
                    return instance__ ?? (instance__ = new EffectUtil());
                }
            }
            return instance__;
        }
    }
    
    public static void Initialize(Dictionary<EffectBase.Type, float> skillEffect, Dictionary<EffectBase.Type, AdultSkillPair> adultSkillEffect)
    {
        instance.skillEffect = skillEffect;
        instance.adultSkillEffect = adultSkillEffect;
    }

    public static void Clear()
    {
        instance.skillEffect = null;
        instance.adultSkillEffect = null;
    }

    public static bool IsEnable(EffectBase.Type effectID)
    {
        return instance.IsEnableImpl(effectID);
    }

    public static bool IsEnableSkill(EffectBase.Type effectID)
    {
        return instance.IsEnableSkillImpl(effectID);
    }

    public static bool IsEnableAdultSkill(EffectBase.Type effectID)
    {
        return instance.IsEnableAdultSkillImpl(effectID);
    }

    public static float GetValue(EffectBase.Type effectID)
    {
        return instance.GetValueImpl(effectID);
    }
    public static float GetValue(EffectBase.Type effectID, float denomitor)
    {
        return instance.GetValueImpl(effectID, denomitor);
    }

    public static float GetMinValue(EffectBase.Type effectID)
    {
        return instance.GetValueMinImpl(effectID);
    }


    private bool IsEnableImpl(EffectBase.Type effectID)
    {
        return IsEnableSkillImpl(effectID) || IsEnableAdultSkillImpl(effectID);
    }

    private bool IsEnableSkillImpl(EffectBase.Type effectID)
    {
        return skillEffect.ContainsKey(effectID);
    }

    private bool IsEnableAdultSkillImpl(EffectBase.Type effectID)
    {
        // An adult entry counts only when its second field is non-zero. A present key whose second
        // is 0 is treated as absent.
        return adultSkillEffect.ContainsKey(effectID) && adultSkillEffect[effectID].second != 0;
    }

    // 高い方の値を帰す
    private float GetValueImpl(EffectBase.Type effectID)
    {
        // Returns the larger of the two values, with a missing skill entry counted as 0. Skill 0.2
        // and adult 0.5 give 0.5. An adult value of -1 with no skill entry gives 0, because -1 is
        // not greater than 0.
        float skillValue = IsEnableSkillImpl(effectID) ? skillEffect[effectID] : 0f;
        if (IsEnableAdultSkillImpl(effectID))
        {
            AdultSkillPair pair = adultSkillEffect[effectID];
            if (pair.value > skillValue)
            {
                return adultSkillEffect[effectID].value;
            }
        }
        return skillValue;
    }

    // 低い方の値を帰す
    private float GetValueMinImpl(EffectBase.Type effectID)
    {
        float skillValue = IsEnableSkillImpl(effectID) ? skillEffect[effectID] : 0f;
        // A skill value of 0 is passed over, so an enabled adult value wins. Skill 0.3 and adult
        // 0.1 give 0.1, and no skill with adult 0.4 gives 0.4.
        if (IsEnableAdultSkillImpl(effectID) && ((skillValue == 0) || (adultSkillEffect[effectID].value < skillValue)))
        {
            return adultSkillEffect[effectID].value;
        }
        return skillValue;
    }

    private float GetValueImpl(EffectBase.Type effectID, float denomitor)
    {
        float skillValue = IsEnableSkillImpl(effectID) ? skillEffect[effectID] : 0f;
        if (IsEnableAdultSkillImpl(effectID))
        {
            AdultSkillPair pair = adultSkillEffect[effectID];
            if (pair.value > skillValue)
            {
                skillValue = adultSkillEffect[effectID].value;
            }
        }
        // The larger value is divided by denomitor, so 30 over 100 gives 0.3. Float division by 0
        // gives infinity or NaN rather than throwing.
        return skillValue / denomitor;
    }
}
