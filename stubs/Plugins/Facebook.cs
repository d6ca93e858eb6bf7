// Stand-in for the Facebook SDK 6.x (FB): init and login succeed at once, and a feed post is kept
// (lastFeed) and reported to the caller's callback.
using System.Collections.Generic;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }
	public FBResult(string text, string error = null) { Text = text; Error = error; }
}

public static class FB
{
	public static bool IsLoggedIn { get; private set; }
	/// <summary>The link name (the message) of the last feed post.</summary>
	public static string lastFeed;

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		if (onInitComplete != null) onInitComplete();
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		IsLoggedIn = true;
		if (callback != null) callback(new FBResult("{}"));
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
		string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "",
		string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null,
		FacebookDelegate callback = null)
	{
		lastFeed = linkName;
		UnityEngine.Debug.Log("FB.Feed: " + linkName + " " + link);
		if (callback != null) callback(new FBResult("{}"));
	}
}
