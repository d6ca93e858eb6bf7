/*
 * Sends one gift to a friend through the PresentSend API and stores the result in the local friend
 * entry. Exec is a coroutine run by FriendList and reports back through postSend: true after a
 * successful send, false after an API failure. For other request errors it loads the Menu scene
 * instead of calling back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// フレンドガチャ情報開封
/// </summary>
public class SendBag : MonoBehaviour {

    /// <summary>
    /// ガチャ情報開封実行処理
    /// </summary>
    /// <param name="friend">フレンド情報</param>
    /// <param name="friendDetail">フレンド詳細情報</param>
    /// <param name="postSend">開封成功後の処理</param>
    public IEnumerator Exec(Friend friend, FriendDetail friendDetail, System.Action<bool> postSend)
    {

        Dictionary<string, string> sendData = new Dictionary<string, string>();
        sendData["send_user_id"] = friend.friend_user_id.ToString();
        sendData["id"] = "1001";
        sendData["num"] = "1";

        GameObject panelMain = GameObject.Find("PanelMenu");

        var req = RequestController.Create(Api.RequestApi.PresentSend, sendData);
        req.errorDialogParent = panelMain;
        // The automatic API error dialog is off so that the code below can handle API failures
        // itself.
        req.openErrorDialogApi = false;

        yield return StartCoroutine(req.SendRequest());

        if (req.error)
        {
            if (req.errorType == RequestError.Type.ApiFailed)
            {

                // errorCode is parsed as an int and mapped to Api.FailedCode.
                switch ((Api.FailedCode)int.Parse(req.errorCode))
                {
                    case Api.FailedCode.PresentSendUserNotFound:

                        var openDialog = DialogController.Open(panelMain, "Common", false);

                        var dialogCommon = openDialog.transform.FindChild(DialogBase.childName).GetComponent<DialogCommon>();
                        dialogCommon.Display(L10n.Get("ともだち解除されています"));
                        // A recipient who is no longer a friend is also removed from the local
                        // friend list by Friend.primaryKey.
                        GameData.userData.RemoveFriendListValue(Api.Key.Friend, friend.convert2Dictionary(), Friend.primaryKey);
                        break;

                    default:
                        req.OpenErrorDailog();
                        break;

                }
                
                if (postSend != null) postSend(false);

            }
            else
            {
                SceneLoader.LoadLevel("Menu");
            }

            yield break;

        }

        var user = new Dictionary<string, object>();
        var tmp_friend = friend.convert2Dictionary();
        var tmp_friend_Detail = friendDetail.convert2Dictionary();

        // Friend fields are copied first and FriendDetail fields second, so on a key present in
        // both the FriendDetail value is kept.
        foreach (var pair in tmp_friend)
        {
            if (user.ContainsKey(pair.Key)) user[pair.Key] = pair.Value;
            else user.Add(pair.Key, pair.Value);
        }

        foreach (var pair in tmp_friend_Detail)
        {
            if (user.ContainsKey(pair.Key)) user[pair.Key] = pair.Value;
            else user.Add(pair.Key, pair.Value);
        }

        // send_open_at is taken from the response, so later availability checks use the returned
        // value; the merged entry is stored keyed by id.
        user["send_open_at"] = req.apiResult["send_open_at"];
        GameData.userData.SetFriendListValue(Api.Key.Friend, user, "id");

        BargainStatus.UpdateBargainStatusFromApiResult(req.apiResult);

        sendData = null;
        req.apiResult = null;

        if (postSend != null) postSend(true);

    }

}
