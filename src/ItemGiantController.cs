/*
 * Giant pickup: it counts the pickup, starts the player's giant mode for the configured duration
 * and plays sounds.
 */
using UnityEngine;

public class ItemGiantController : ItemBaseController
{

    protected override void OnEnableImpl()
    {
      // The default is set before the base call because the skill conversion and the trigger guard
      // compare against it.
      defaultItemType = currentItemType = Item.Giant;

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

      runSceneController.CountUpObject("ItemGiant");
      playerController.StartGiganticMode(RunParameter.instance.giantDuration);
      AudioPlayer.PlaySE("GetItem");
      AudioUtil.PlaySingleVoice("say_big");
    }
}
