using UnityEngine;

/// <summary>
/// Marks the battle tutorial panel ("BattleTutorialPanel") of the lobby scene. Its buttons are
/// handled by BattleTutorialButtonController, and a visible panel keeps the back key from leaving
/// the scene (SessionSceneQuit).
/// </summary>
public class BattleTutorialController : MonoBehaviour
{
}
