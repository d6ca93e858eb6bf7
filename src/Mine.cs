/*
 * Opens the Rename dialog under PanelMenu when RenameButton is clicked; the click handler is
 * attached in Start.
 */
using UnityEngine;

public class Mine : MonoBehaviour
{
  private GameObject panelMain;
  private GameObject renameButton;

  public void Start()
  {
    panelMain = GameObject.Find("PanelMenu").gameObject;
    renameButton = gameObject.transform.FindChild("RenameButton").gameObject;

    UIEventListener.Get(renameButton).onClick = OnClickRename;
  }

  public void OnClickRename(GameObject go) {
    DialogController.Open(panelMain, "Rename", true);
  }
}
