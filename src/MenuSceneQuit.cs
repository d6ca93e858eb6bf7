using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Handles the Android back key in the menu scene, one step per press. While a RequestController
/// object exists, a press only starts the cooldown. Otherwise a press closes child dialogs, or
/// steps back from the right menu panel, and only when neither applies does it open the Quit
/// dialog. execQuit blocks repeat handling until UpdateExecQuit clears it 0.5 seconds later. While
/// the Quit dialog is open, another press destroys it unless it reports an open interstitial.
/// Setting quitStop disables all of this.
/// </summary>
public class MenuSceneQuit : MonoBehaviour
{

    public bool execQuit;
    public bool quitStop;
    GameObject quitDailog;
    Quit quit;
    MenuController menuController;
    GameObject requestController;
    GameObject intersBG;

    void Update()
    {
        if (Application.platform != RuntimePlatform.Android) return;
        if (! Input.GetKeyDown(KeyCode.Escape)) return;

        if(quitStop)return;
        if (execQuit)
        {
            if (quitDailog != null && quit != null && !quit.isOpenInters())
            {
                Destroy(quitDailog);
                PostClose();
            }
            return;
        }
        execQuit = true;

        requestController = GameObject.Find("RequestController");
        if (requestController != null)
        {
            StartCoroutine("UpdateExecQuit");
            return;
        }

        if(menuController == null) {
            GameObject findGameObject = GameObject.Find("MenuController").gameObject;
            menuController = findGameObject.GetComponent<MenuController>();
        }
       
        DialogBase[] childDialog = this.transform.GetComponentsInChildren<DialogBase>();
        if(childDialog.Length > 0){
            foreach(DialogBase dialog in childDialog){
                try {
                    dialog.CloseAllWindow();
                } catch (Exception) {
                    continue;
                }   
            }
            StartCoroutine("UpdateExecQuit");
            return;
        }
        if(menuController.menuPanelRight){
            menuController.OnClickToBack();
          StartCoroutine("UpdateExecQuit");
          return;
        }
        quitDailog = DialogController.Open(this.gameObject, "Quit", false);
        quit = quitDailog.transform.FindChild(DialogBase.childName).GetComponent<Quit>();
        // Quit calls PostClose when it closes itself, which drops these references and restarts
        // the cooldown.
        quit.postClose = this.PostClose;
    }

    IEnumerator UpdateExecQuit()
    {
        yield return new WaitForSeconds(0.5f);
        execQuit = false;

    }

    /// <summary>
    /// Also called directly after the back key destroys the Quit dialog.
    /// </summary>
    public void PostClose()
    {
        quitDailog = null;
        quit = null;
        StartCoroutine("UpdateExecQuit");
    }
}
