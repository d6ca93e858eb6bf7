/*
 * Rocket pickup: it starts the player's dash mode. When the player's first rocket rate is above 1,
 * the duration is lengthened by that rate.
 */
using UnityEngine;

public class ItemDashController : ItemBaseController
{
    protected override void OnEnableImpl()
    {
      defaultItemType = currentItemType = Item.Dash;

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
      runSceneController.CountUpObject("ItemDash");

      // With dashDuration 5 and a rate of 1.5, the dash lasts 7.5 seconds. The rate is then set
      // back to 1, so only this pickup is boosted.
      if (playerController.firstRocketTimeRate > 1.0f) {
        playerController.StartDashMode(RunParameter.instance.dashDuration * playerController.firstRocketTimeRate);
        if (EffectUtil.IsEnableAdultSkill(EffectBase.Type.FirstDashUp)) {
          playerController.AdultFirstRocketTimeRateOff();
        }
        playerController.firstRocketTimeRate = 1.0f;
      }
      else {
        playerController.StartDashMode(RunParameter.instance.dashDuration);
      }

      // During last spurt mode the dash still starts, but both sounds are skipped.
      if (!playerController.isLastSpurtMode) {
        AudioPlayer.PlaySE("GetItem");
        AudioUtil.PlaySingleVoice("say_rocket");
      }
    }
}
