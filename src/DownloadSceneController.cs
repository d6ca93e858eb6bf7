/*
 * Runs a download as a whole scene. Awake sends the player to Title when no GameData object
 * exists; otherwise it builds the loaders. Update polls the loaders every frame. Once they are
 * idle it saves the versions and loads Menu. Too many errors instead stop the loop behind an error
 * dialog. LateUpdate feeds the progress fraction to the Downloading view.
 */
using UnityEngine;

public class DownloadSceneController : DownloadBase
{
	public GameObject downloadView;

	private Downloading loading;

	private bool isDownloadError;

	public int frameRate = 60;

	private void Awake()
	{
		if (GameObject.Find("GameData") == null)
		{
			SceneLoader.LoadLevel("Title");
			return;
		}
		MakeLoader();
		CleanUp();
	}

	private void Start()
	{
		Application.targetFrameRate = frameRate;
		loading = downloadView.GetComponent<Downloading>();
		AssetLoader.CleanTemporaryFile();
	}

	private void Update()
	{
		if (isDownloadError)
		{
			return;
		}
		// Read into a local because Loader.Clear resets errorCount to 0 before the dialog is given
		// the count.
		int errorCount = Loader.errorCount;
		if (errorCount > downloadErrorLimit)
		{
			Loader.Clear();
			// Setting isDownloadError makes every later Update return at once, so polling stops
			// for good here.
			isDownloadError = true;
			GameObject dialog = DialogController.Open(downloadView, "Download/DownloadError");
			GameObject dialogBody = dialog.transform.FindChild(DialogBase.childName).gameObject;
			DownloadError downloadError = dialogBody.GetComponent<DownloadError>();
			downloadError.errorCount = errorCount;
			Util.ChangeLayersRecursively(dialog.transform, "NGUIPanel");
			return;
		}
		bool anyBusy = false;
		foreach (Loader loader in loaders)
		{
			anyBusy |= loader.Execution();
		}
		if (!anyBusy)
		{
			Loader.Clear();
			GamePlayerPrefs.SaveDict(GamePlayerPrefs.AssetBundleDownloadType1, dictDownloaded);
			GamePlayerPrefs.SaveDict(GamePlayerPrefs.AssetBundleDownloadTypeAudio, dictDownloadedAudio);
			// Loads Menu before CleanUp runs, so both happen in the same frame.
			SceneLoader.LoadLevel("Menu");
			CleanUp();
		}
	}

	private void LateUpdate()
	{
		int value = totalDwnloadCount - Loader.Count();
		loading.SetSliderValue((float)value / (float)totalDwnloadCount);
	}
}
