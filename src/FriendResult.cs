/*
 * Shows the outcome of a friend apply or accept. The caller sets ResultStatusKey, the callbacks
 * and resultDetails, then calls Draw once the friend data in GameData.userData has been refreshed.
 * Draw picks the message from the first detail's failure code and shows the current friend count
 * against the maximum. On close, a sent request is reported through requesetSendFunc, and
 * otherwise clickReload runs.
 */
using UnityEngine;
using System.Collections.Generic;
using static Api;

public class FriendResult : DialogBase {
  public enum ResultStatus {
    Apply = 1, Accept
  };

  public ClickReload clickReload;
  public RequesetSendFunc requesetSendFunc;

  public ResultStatus ResultStatusKey;

  /// <summary>
  /// Set only when an Apply ends in success; Close uses it to choose a callback.
  /// </summary>
  private bool isRequestSend;

  /// <summary>
  /// Each entry carries a "detail" code that is parsed into a FailedCode.
  /// </summary>
  public List<object> resultDetails = new List<object> ();

  public void Draw ()
  {
    GameObject buttonClose = this.gameObject.transform.FindChild ("BG/ButtonClose").gameObject;
    UIEventListener.Get (buttonClose).onClick = Close;

    UILabel result = this.gameObject.transform.FindChild ("BG/LabelResultText").GetComponent<UILabel> ();

    switch (ResultStatusKey) {
    case ResultStatus.Apply:
      // Only the first record is read, because the outer break leaves the loop; any code other
      // than the two full-list codes counts as success.
      if (resultDetails.Count > 0) {
        List<Dictionary<string, object>> userDetails = Util.ConvertListObjectToDictionary (resultDetails);
        foreach (Dictionary<string, object> record in userDetails) {
          FailedCode failedCode = (FailedCode)int.Parse (record ["detail"].ToString ());
          switch (failedCode) {
          case FailedCode.OwnerFriendMax:
            result.text = L10n.Get ("あなたのともだちが\n満員のため申請できませんでした");
            break;
          case FailedCode.SenderFriendMax:
            result.text = L10n.Get ("あいてのともだちが\n満員のため申請できませんでした");
            break;
          default:
            result.text = L10n.Get ("ともだち申請しました！");
            this.isRequestSend = true;
            break;
          }
          break;
        }
      } else {
        result.text = L10n.Get ("ともだち申請しました");
        this.isRequestSend = true;
      }
      break;
    case ResultStatus.Accept:
      // A null or empty list shows the success text without "!".
      if (this.resultDetails != null && this.resultDetails.Count > 0) {
        List<Dictionary<string, object>> userDetails = Util.ConvertListObjectToDictionary (resultDetails);
        foreach (Dictionary<string, object> record in userDetails) {
          FailedCode failedCode = (FailedCode)int.Parse (record ["detail"].ToString ());
          switch (failedCode) {
          case FailedCode.OwnerFriendMax:
            result.text = L10n.Get ("あなたのともだちが\n満員のため承認できませんでした");
            break;
          case FailedCode.SenderFriendMax:
            result.text = L10n.Get ("あいてのともだちが\n満員のため承認できませんでした");
            break;
          default:
            result.text = L10n.Get ("ともだち承認しました！");
            break;
          }
          break;
        }
      } else {
        result.text = L10n.Get ("ともだち承認しました");
      }

      break;
    }

    // フレンド数
    int friendMax = GameData.userData.GetFriendMax ();
    // The count comes from the cached friend list, so it is correct only if that list was
    // refreshed first.
    int nowFriendCout = GameData.userData.GetFriendList (Api.Key.Friend).Count;
    UILabel currentFriend = this.gameObject.transform.FindChild ("BG/Label2").GetComponent<UILabel> ();
    currentFriend.text = L10n.Format ("げんざいのあなたのともだち {0}/{1}人", nowFriendCout, friendMax);
  }

  public override void Close(GameObject go)
  {
    // requesetSendFunc wins when a request was sent and always receives true; clickReload runs in
    // every other case.
    if (requesetSendFunc != null && isRequestSend) {
      requesetSendFunc (this.isRequestSend);
    } else if (clickReload != null) {
      clickReload ();
    }

    AudioPlayer.PlaySingleSE("Select");
    base.Close(go);
  }
}
