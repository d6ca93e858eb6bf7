/*
 * Fills one row of a user list with a peer's cosplay icon, name and level. When the row is
 * pressed, it reports the row's peer ID to the scene's SessionSceneController.
 */
using UnityEngine;

public class RunnerUserList : MonoBehaviour
{
    public UISprite cosplayIcon;
    public UILabel userName;
    public AtlasNumber level;

    public string peerID { get; private set; }
    public string userID { get; private set; }

    public void SetData(string userID, string peerID, int cosplayID, int level, string name)
    {
        this.userID = userID;
        this.peerID = peerID;

        AtlasChangeCosplay.DrawCosplayId(cosplayIcon.gameObject, cosplayID, AtlasChangeCosplay.TYPE.Icon);

        userName.text = name;

        this.level.number = level;
        // The shift is relative to the current position: level 7 moves 30 left, level 42 moves 15
        // left, and 100 or more stays put. Calling SetData again shifts the label again.
        if(level < 10)
        {
            Vector3 pos = this.level.gameObject.transform.localPosition;
            pos.x -= 30;
            this.level.gameObject.transform.localPosition = pos;
            }
         else if(level < 100)
         {
            Vector3 pos = this.level.gameObject.transform.localPosition;
            pos.x -= 15;
            this.level.gameObject.transform.localPosition = pos;
         }
    }

    public void ChangePeerID(string peerID)
    {
        this.peerID = peerID;
    }

    public void pushSelectBtn()
    {
        AudioPlayer.PlaySingleSE("Select");

        // The controller is looked up by object name on every press, so the scene needs an object
        // named "SessionSceneController". ChangePeerID decides which ID is sent.
        var controller = GameObject.Find("SessionSceneController").GetComponent<SessionSceneController>();
        controller.OnHostButtonPress(this.peerID);

    }
	// Update is called once per frame
	void Update () 
    {

	}
}
