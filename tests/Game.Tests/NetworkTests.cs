/*
 * Sends real requests to a freshly started GameServer through RequestController and pumps engine
 * frames by hand until a reply comes. One test checks a plain decrypted reply, and the other a
 * refusal that opens the error dialog, after which the retry button sends the request again.
 */
using System.Collections;
using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;

// The network layer: RequestController → WebConnector → WWW, AES both ways, against the server stand-in.
[TestFixture]
public class NetworkTests
{
	GameServer.Server server;

	[SetUp]
	public void SetUp()
	{
		// Engine and Player statics are reset before the server starts, and WWW is pointed at that
		// server's address.
		EngineHost.Reset();
		Player.ResetStatics();
		server = GameServer.Server.Start();
		WWW.serverAddress = server.Address;
	}

	[TearDown]
	public void TearDown() { server.Dispose(); }

	// Sends as the game does (a coroutine that waits for SendRequest) and reads the reply before the controller is gone.
	class Caller : MonoBehaviour
	{
		public RequestController req;
		public Dictionary<string, object> reply;
		/// <summary>
		/// Copied from the controller when its coroutine ends; it stays false, and reply stays
		/// null, until then.
		/// </summary>
		public bool error;

		public IEnumerator Send(GameObject errorParent)
		{
			req.errorDialogParent = errorParent;
			yield return StartCoroutine(req.SendRequest());
			reply = req.apiResult;
			error = req.error;
		}
	}

	static Caller Send(Api.RequestApi api, GameObject errorParent = null)
	{
		var caller = new GameObject("Caller").AddComponent<Caller>();
		caller.req = RequestController.Create(api, new Dictionary<string, object>());
		caller.StartCoroutine(caller.Send(errorParent));
		// Pumps at most 300 frames and stops as soon as a reply is stored; a refused request
		// leaves reply null, so all 300 frames run.
		for (int i = 0; i < 300 && caller.reply == null; i++) EngineHost.Frame();
		return caller;
	}

	[Test]
	public void ARequestComesBackDecrypted()
	{
		var caller = Send(Api.RequestApi.LoadingAnnounceList);
		Assert.IsFalse(caller.error);
		Assert.IsNotEmpty((List<object>)caller.reply["tips_list"]);
	}

	[Test]
	public void AFailedReplyOpensTheErrorDialogAndRetrySendsAgain()
	{
		// A required version of "99.0" makes the server refuse every request with AppVersionUp.
		server.State.RequiredVersion = "99.0";
		var parent = new GameObject("Parent");
		var caller = Send(Api.RequestApi.LoadingAnnounceList, parent);
		Assert.IsNull(caller.reply);
		Assert.AreEqual(Api.FailedCode.AppVersionUp, caller.req.apiFailedCode);
		ErrorBase dialog = parent.GetComponentInChildren<ErrorBase>();
		Assert.IsNotNull(dialog);

		// Cleared before the retry tap, so the resent request succeeds.
		server.State.RequiredVersion = null;
		UICamera.Tap(dialog.transform.FindChild("ButtonRetry").gameObject);
		for (int i = 0; i < 300 && caller.reply == null; i++) EngineHost.Frame();
		Assert.IsFalse(caller.error);
		Assert.IsNotEmpty((List<object>)caller.reply["tips_list"]);
	}
}
