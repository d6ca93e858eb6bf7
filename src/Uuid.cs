/*
 * Keeps a device identifier in player prefs, issuing one from the native plugin on first use and
 * overwriting it when the plugin reports a different value.
 */
using UnityEngine;

public class Uuid {

    public static string Get()
    {
        //保存先がない場合,新規 UUID を発行してセーブ

        string savedId = null;

        if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.Uuid))
        {
            savedId = GamePlayerPrefs.Get(GamePlayerPrefs.Uuid);
        }
        else
        {
            savedId = GetNew();
            GamePlayerPrefs.Save(GamePlayerPrefs.Uuid, savedId);
        }

        return savedId;

    }

    public static string GetNew()
    {

        return UniqueIdintifierPlugin.Uuid();
    }

    public static bool IsNeedUpdate()
    {
        // Calls the plugin afresh and compares the result with the stored id; Get may save a new
        // id first.
        return Get() != GetNew();
    }

    public static void Update()
    {
        if (IsNeedUpdate())
        {
            GamePlayerPrefs.Save(GamePlayerPrefs.Uuid, GetNew());
        }
    }

}
