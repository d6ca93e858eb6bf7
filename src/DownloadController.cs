/*
 * Drives the download as a state machine. Construct builds the loaders and moves straight to
 * Download. Download polls the loaders every frame until they go idle or too many failures pile
 * up. Error opens a dialog and waits for isDownloadError to be cleared before resuming. Finish
 * saves the version dictionaries, cleans up and disables the component, so Update stops ticking.
 */
using UnityEngine;

public class DownloadController : DownloadBase
{
	private enum State
	{
		Construct,
		Download,
		Error,
		Finish
	}

	public GameObject downloadView;

	private StateMachine<State> stateMachine = new StateMachine<State>();

	private bool isDownloadError;

	private bool isFinished;

	public int frameRate = 60;

	private void Awake()
	{
		stateMachine.Add(State.Construct, ConstructEnter);
		stateMachine.Add(State.Download, null, DownloadUpdate);
		stateMachine.Add(State.Error, ErrorEnter, ErrorUpdate);
		stateMachine.Add(State.Finish, FinishEnter);
		// Entering Construct here runs MakeLoader during Awake, before the first Update.
		stateMachine.SetState(State.Construct);
	}

	private void Update()
	{
		stateMachine.Update();
	}

	private void ConstructEnter()
	{
		MakeLoader();
		stateMachine.SetState(State.Download);
	}

	private void DownloadUpdate()
	{
		if (Loader.errorCount > downloadErrorLimit)
		{
			stateMachine.SetState(State.Error);
			return;
		}
		bool anyBusy = false;
		foreach (Loader loader in loaders)
		{
			// Every loader is polled each frame, with no short-circuit, so each idle loader can
			// start a new bundle.
			anyBusy |= loader.Execution();
		}
		if (!anyBusy)
		{
			stateMachine.SetState(State.Finish);
		}
	}

	private void ErrorEnter()
	{
		isDownloadError = true;
		GameObject dialog = DialogController.Open(downloadView, "Download/DownloadError");
		GameObject dialogBody = dialog.transform.FindChild(DialogBase.childName).gameObject;
		DownloadError downloadError = dialogBody.GetComponent<DownloadError>();
		downloadError.errorCount = Loader.errorCount;
		// Clear also resets errorCount, so it runs after the dialog has been given the count.
		Loader.Clear();

		Util.ChangeLayersRecursively(dialog.transform, "NGUIPanel");
	}

	private void ErrorUpdate()
	{
		// Returns to Download once isDownloadError is false. Because Clear emptied the queue, the
		// loaders then report idle and the machine moves on to Finish.
		if (!isDownloadError)
		{
			stateMachine.SetState(State.Download);
		}
	}

	private void FinishEnter()
	{
		Loader.Clear();
		GamePlayerPrefs.SaveDict(GamePlayerPrefs.AssetBundleDownloadType1, dictDownloaded);
		GamePlayerPrefs.SaveDict(GamePlayerPrefs.AssetBundleDownloadTypeAudio, dictDownloadedAudio);
		CleanUp();
		isFinished = true;
		// Disabling the component stops Update, so the state machine no longer runs.
		base.enabled = false;
	}

	public bool IsFinishedDownload()
	{
		return isFinished;
	}

	/// <summary>
	/// Fraction of queued items already dequeued. For example, with 40 total and 10 still queued,
	/// the result is 30 / 40 = 0.75. Items currently in flight already count as done.
	/// </summary>
	public float Progress()
	{
		int value = totalDwnloadCount - Loader.Count();
		return (float)value / (float)totalDwnloadCount;
	}
}
