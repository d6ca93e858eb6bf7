using UnityEngine;

public class DownloadSceneController : DownloadBase
{
	public GameObject downloadView;

	private Downloading loading;

	private bool isDownloadError;

	public int frameRate = 60;

	private void Awake()
	{
		// Without the GameData object the master data this scene needs is absent, so it goes back
		// to the title.
		if (GameObject.Find("GameData") == null)
		{
			SceneLoader.LoadLevel("Title");
			return;
		}
		MakeLoader();
		// Frees memory before the download begins.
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
		int errorCount = Loader.errorCount;
		if (errorCount > downloadErrorLimit)
		{
			// Clearing resets errorCount, which is why it was copied into a local first.
			Loader.Clear();
			isDownloadError = true;
			GameObject gameObject = DialogController.Open(downloadView, "Download/DownloadError");
			GameObject gameObject2 = gameObject.transform.FindChild(DialogBase.childName).gameObject;
			DownloadError component = gameObject2.GetComponent<DownloadError>();
			component.errorCount = errorCount;
			Util.ChangeLayersRecursively(gameObject.transform, "NGUIPanel");
			return;
		}
		bool flag = false;
		Loader[] array = loaders;
		foreach (Loader loader in array)
		{
			flag |= loader.Execution();
		}
		if (!flag)
		{
			Loader.Clear();
			GamePlayerPrefs.SaveDict(GamePlayerPrefs.AssetBundleDownloadType1, dictDownloaded);
			GamePlayerPrefs.SaveDict(GamePlayerPrefs.AssetBundleDownloadTypeAudio, dictDownloadedAudio);
			SceneLoader.LoadLevel("Menu");
			CleanUp();
		}
	}

	private void LateUpdate()
	{
		int value = totalDwnloadCount - Loader.Count();
		// With an empty queue at start this is 0/0 and gives NaN.
		loading.SetSliderValue((float)value / (float)totalDwnloadCount);
	}
}
