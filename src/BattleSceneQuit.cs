/*
 * Quit handler for the battle scene that never allows quitting.
 */
using UnityEngine;

public class BattleSceneQuit : QuitBase
{
    protected override bool CheckQuit()
    {
        return false;
    }
    protected override void QuitFinal()
    {
    }
}
