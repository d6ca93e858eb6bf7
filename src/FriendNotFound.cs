/*
 * Shows the user's own player ID in the CodeBG/ID label on Awake.
 */
using UnityEngine;

public class FriendNotFound : MonoBehaviour {

  void Awake()
  {
    UILabel myPlayerId = this.transform.FindChild ("CodeBG/ID").GetComponent<UILabel>();
    myPlayerId.text = GameData.userData.GetString (Api.Key.PlayerID);
  }
}
