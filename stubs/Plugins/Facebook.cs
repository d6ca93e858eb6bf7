// Stand-in for the Facebook SDK 6.x (FB): init and login succeed at once, and a feed post is logged
// and reported to the caller's callback.
using System.Collections.Generic;

public delegate void InitDelegate();
public delegate void FacebookDelegate(FBResult result);

public class FBResult { }

public static class FB
{
	public static bool IsLoggedIn { get; private set; }

	public static void Init(InitDelegate onInitComplete)
	{
		if (onInitComplete != null) onInitComplete();
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		IsLoggedIn = true;
		if (callback != null) callback(new FBResult());
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
		string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "",
		string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null,
		FacebookDelegate callback = null)
	{
		UnityEngine.Debug.Log("FB.Feed: " + linkName + " " + link);
		if (callback != null) callback(new FBResult());
	}
}
