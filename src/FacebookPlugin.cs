/*
 * Posts a message to the Facebook feed, chaining init, then login, then feed through asynchronous
 * SDK callbacks. The message waits in the static postMessage until the chain reaches CallFBFeed.
 * isInit, once set, lets later calls skip init.
 */
using UnityEngine;

public class FacebookPlugin
{
    static private string postMessage = string.Empty;
    static private bool isInit = false;

    public static bool FacebookStart(string message)
    {
        // Always returns true, whether or not the post happens.
        PostToWall(message);
        return true;
    }

    private static void PostToWall(string message)
    {
        // Stored first because init and login finish later, in callbacks that have no access to
        // the argument.
        postMessage = message;

        // 通常の流れ	
        if (!isInit)
        {
            CallFBInit();
        }
        else if (!FB.IsLoggedIn)
        {
            CallFBLogin();
        }
        else
        {
            CallFBFeed();
        }
    }



    private static void CallFBInit()
    {
        FB.Init(OnInitComplete);
    }

    private static void OnInitComplete()
    {
        isInit = true;
        CallFBLogin();
    }

    private static void CallFBLogin()
    {
        FB.Login("email,publish_actions", LoginCallback);
    }

    private static void LoginCallback(FBResult result)
    {
        // If login does not succeed, nothing is posted and the stored message is left unused.
        if (FB.IsLoggedIn)
        {
            CallFBFeed();
        }
    }

    private static void CallFBFeed()
    {
        string url = Config.Get("Url", "Official");
        string message = postMessage;
        string subName = L10n.Get("クレヨンしんちゃん 嵐を呼ぶ 炎のカスカベランナー!!");
        string imagePath = Config.Get("Url", "FacebookPostImagePath");

        // The message becomes the link title and the localized game name the caption. The link and
        // picture URLs come from Config.
        FB.Feed(
            toId: string.Empty,
            link: url,
            linkName: message,
            linkCaption: subName,
            linkDescription: string.Empty,
            picture: imagePath,
            mediaSource: string.Empty,
            actionName: string.Empty,
            actionLink: string.Empty,
            reference: string.Empty,
            properties: null,
            callback: Callback);
    }

    /// <summary>
    /// The feed result is ignored.
    /// </summary>
    private static void Callback(FBResult result) { }
}
