/*
 * Lets the player pick the normal tutorial scene or the battle tutorial dialog; trigger blocks
 * every button while the battle dialog waits for atlases.
 */
using UnityEngine;
using System.Collections;

public class SelectTutorial : DialogBase {

  bool trigger;

  public void OnClickClose() {
    if(trigger) return;
    AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
    base.Close(this.gameObject);
  }

  public void OnClickNormalRun(){
    if(trigger) return;
    SceneLoader.LoadLevel("Tutorial");
  }

  public void OnClickBattleRun(){
    if(trigger) return;
    trigger = true;
    StopCoroutine("OpenDialogDelayed");
    StartCoroutine("OpenDialogDelayed");
  }

  IEnumerator OpenDialogDelayed()
  {
    // Polls every 0.25 seconds until atlas loading finishes, then clears trigger one frame after
    // opening the dialog.
    while(!AtlasLoaderBase.isFinishLoad){
      yield return new WaitForSeconds(0.25f);
    }
    DialogController.Open(gameObject, "Session/Tutorial", false);
    yield return null;
    trigger = false;
  }
}
