/*
 * Ladder pickup: it counts the pickup, starts the player's ladder mode for the configured duration
 * and plays the item and voice sounds.
 */
using UnityEngine;

public class ItemLadderController : ItemBaseController
{

    protected override void OnEnableImpl()
    {
      // Both types are set first, so an unconverted item passes the base trigger guard.
      defaultItemType = currentItemType = Item.Ladder;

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

      runSceneController.CountUpObject("ItemLadder");
      playerController.StartLadderMode(RunParameter.instance.ladderDuration);
      AudioPlayer.PlaySE("GetItem");
      AudioUtil.PlaySingleVoice("say_ladder");
    }
}
