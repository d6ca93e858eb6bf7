/*
 * Draws one friend row and drives its gift bag button. Awake hides the button. Draw fills the
 * name, thumbnail, high score and last login once, then shows either the bag button for a friend
 * or the rank badge otherwise, and on every call refreshes the button state. A click that the
 * Friend allows starts SendBagExec, which attaches a temporary SendBag component, waits for its
 * request and removes it again. Its callback either reloads this row's Friend from stored user
 * data or asks MenuController to reload the friend screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// フレンド情報
/// </summary>
public class FriendList : MonoBehaviour {

    /// <summary>
    /// フレンド情報Dictionary
    /// </summary>
    public Dictionary<string, object> record;

    /// <summary>
    /// キャラ情報
    /// </summary>
	public List<Dictionary<string, string>> listCosplayBase;

    /// <summary>
    /// フレンド情報
    /// </summary>
	public Friend friend;

    /// <summary>
    /// フレンド詳細情報
    /// </summary>
	public FriendDetail friendDetail;

    /// <summary>
    /// 一緒にガチャ情報を開封
    /// </summary>
    GameObject friendSendBag;

    /// <summary>
    /// ガチャ情報開封ボタンの背景
    /// </summary>
    UISprite friendSendBagBG;

    /// <summary>
    /// ガチャ情報の開封中かどうかのフラグ
    /// </summary>
    bool sendBagExec = false;

	/// <summary>
	/// 生成したかどうか
	/// </summary>
	bool isInitialize = false;

    /// <summary>
    /// The bag button starts hidden; Draw shows it only for friends, and ChangeSendBagInfo does
    /// nothing while it is hidden.
    /// </summary>
    void Awake()
    {
        friendSendBag = transform.FindChild("BagButton").gameObject;
        friendSendBagBG = transform.FindChild("BagButton/Background").GetComponent<UISprite>();
        friendSendBag.SetActive(false);
    }

    /// <summary>
    /// 情報を表示する
    /// </summary>
    public void Draw()
    {

        // Static fields are drawn only on the first call; later calls from FriendInfo refresh just
        // the bag state.
        if (!isInitialize)
        {

            UILabel nickname = transform.FindChild("Nickname").GetComponent<UILabel>();
            GameObject cosplayImage = transform.FindChild("Thumbnail").gameObject;
            UILabel maxPay = transform.FindChild("HighPoint").GetComponent<UILabel>();
            UILabel loginDate = transform.FindChild("LastLogin").GetComponent<UILabel>();

            var cb = (CosplayBase)listCosplayBase.Find(s => s["card_id"] == friendDetail.equip_card_id.ToString());

            AtlasChangeCosplay.Draw(cosplayImage, cb, AtlasChangeCosplay.TYPE.Icon);

            nickname.text = friendDetail.nickname;
            maxPay.text = string.Format("{0:#,0}", friendDetail.hi_point);
            loginDate.text = Util.LastLoginText(friendDetail.last_login_date);

            GameObject friendRank = transform.FindChild("RankBG").gameObject;

            if (friend != null && friend.isFriend())
            {

                UIEventListener.Get(friendSendBag).onClick = OnClickSendBag;

                friendRank.SetActive(false);
                friendSendBag.SetActive(true);

            }
            else
            {
                GameObject friendRankLabel = transform.FindChild("RankBG/LabelLevel").gameObject;
                var rankLabel = friendRankLabel.GetComponent<AtlasNumber>();
                rankLabel.number = friendDetail.level;

                // The badge label shifts with the digit count: level 5 moves to x -25, level 42 to
                // -12.5, and level 100 or more keeps its prefab position.
                if (friendDetail.level < 10)
                {
                    friendRankLabel.transform.localPosition = new Vector3(-25, 0, 0);
                }
                else if (friendDetail.level < 100)
                {
                    friendRankLabel.transform.localPosition = new Vector3(-12.5f, 0, 0);
                }

                friendRank.SetActive(true);

            }

            isInitialize = true;

        }

        ChangeSendBagInfo();

    }

    /// <summary>
    /// ガチャ情報の開封が可能かどうか
    /// </summary>
    /// <returns>ガチャ情報の開封が可能かどうか</returns>
    bool IsSendBag()
    {
        return (friend != null && friend.isFriend() && friend.isSendOepnEnable());
    }

    /// <summary>
    /// 変数の中の情報を変更する
    /// </summary>
    void ChangeSendBagInfo()
    {

        if (! friendSendBag.activeSelf) return;

        var flag = false;
        UILabel label1 = null;
        UILabel lastTime = null;

        // Label1 and LabelLastTime are optional children. When Label1 exists both are used, so
        // LabelLastTime must exist alongside it.
        if (friendSendBag.transform.FindChild("Label1") != null)
        {
            flag = true;
            label1 = friendSendBag.transform.FindChild("Label1").GetComponent<UILabel>();
            lastTime = friendSendBag.transform.FindChild("LabelLastTime").GetComponent<UILabel>();
        }

        if (IsSendBag())
        {
            if ( flag )
            {
                label1.text = string.Empty;
                lastTime.text = string.Empty;
            }
            friendSendBagBG.spriteName = "bag_on";
        }
        else
        {
            if (flag)
            {
                label1.text = L10n.Get("あと");
                // While sending is unavailable, the labels show the remaining time until
                // friend.send_open_at.
                lastTime.text = Util.LastTimeText(friend.send_open_at);
            }
            friendSendBagBG.spriteName = "bag_off";
        }

    }

    /// <summary>
    /// ガチャ情報の開封をする
    /// </summary>
    /// <param name="go">ガチャ情報開封ボタンのオブジェクト</param>
    public void OnClickSendBag(GameObject go)
    {
        if (IsSendBag())
        {
            StartCoroutine("SendBagExec");
        }
    }

    /// <summary>
    /// ガチャ情報の開封を実行する
    /// </summary>
    IEnumerator SendBagExec()
    {

        // Blocks a second send while one is still running.
        if (sendBagExec) yield break;

        sendBagExec = true;

        AudioUtil.RandomPlayVoice(AudioUtil.Words.SendBag1);

        // On success, the stored friend entry with the same id, which SendBag has just updated,
        // becomes this row's Friend and the button is redrawn. On failure, the whole friend screen
        // is reloaded instead.
        System.Action<bool> postSend = (isSend) =>
        {
            if (isSend)
            {
                var postReceiveFriend = GameData.userData.GetFriend(Api.Key.Friend, friend.convert2Dictionary(), "id");
                if (postReceiveFriend != null)
                {
                    friend = (Friend)Util.ConvertDictionaryObjectToString(postReceiveFriend);
                }
                ChangeSendBagInfo();
            }
            else
            {
                MenuFriendInfoReload();
            }

        };

        // SendBag is added only for this call and destroyed afterwards; sendBagExec keeps it to
        // one at a time, so GetComponent returns the one just added.
        gameObject.AddComponent<SendBag>();

        SendBag sendBag_ = GetComponent<SendBag>();

        yield return StartCoroutine(sendBag_.Exec(friend, friendDetail, postSend));

        Destroy(gameObject.GetComponent<SendBag>());

        sendBagExec = false;

    }

    /// <summary>
    /// フレンド詳細情報画面を開き直す
    /// </summary>
    void MenuFriendInfoReload()
    {
        var menuObj = GameObject.Find("MenuController");
        if (menuObj != null)
        {
            var menu = menuObj.GetComponent<MenuController>();
            menu.FriendInfoReload(true);
        }
    }

}
