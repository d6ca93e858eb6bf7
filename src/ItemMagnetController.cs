/*
 * Magnet pickup: it starts the player's magnet mode. Objects with a particular clone name skip
 * skill conversion and are not counted.
 */
using UnityEngine;

public class ItemMagnetController : ItemBaseController
{
  /// <summary>
  /// When true, magnet mode lasts 1.0 instead of the configured magnetDuration.
  /// </summary>
  public bool moment = false;

    protected override void OnEnableImpl()
    {
      defaultItemType = currentItemType = Item.Magnet;

      // For this name the base skill check never runs, so the object always stays a magnet.
      if (gameObject.name.Equals("MagnetSweets(Clone)")) {
        return;
      }
      base.OnEnableImpl();
    }

    protected override void OnDisableImpl()
    {
      base.OnDisableImpl();
    }

    protected override void OnTriggerEnter2DImpl(Collider2D other)
    {
      var runSceneController = RefCache.Get<RunSceneController>("RunSceneController");
      var playerController = RefCache.Get<PlayerController>("PlayerController");

      if (!gameObject.name.Equals("MagnetSweets(Clone)")) {
        runSceneController.CountUpObject("ItemMagnet");
      }
      playerController.StartMagnetMode(moment ?
            1.0f :
            RunParameter.instance.magnetDuration);

      AudioPlayer.PlaySE("GetItem");
      AudioUtil.PlaySingleVoice("say_magnet");
    }
}
