/*
 * Decides which asset bundles and audio files need downloading and fills a static queue shared by
 * a small pool of loaders. Subclasses call MakeLoader once, then poll each Loader's Execution
 * every frame until all of them return false. Success and failure callbacks update the in-memory
 * version dictionaries, which subclasses save to GamePlayerPrefs when the queue drains. The static
 * errorCount is what subclasses compare against downloadErrorLimit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DownloadBase : MonoBehaviour
{
	public enum DlType
	{
		RunParts,
		Audio
	}

	/// <summary>
	/// Each instance downloads at most one queued bundle at a time. The queue, url and errorCount
	/// are static, so every instance pulls from the same work list.
	/// </summary>
	protected class Loader
	{
		public delegate void LoadSucceed(DlType type, string name, int version);

		public delegate void LoadFailed(DlType type, string name);

		private class BundleInfo
		{
			public DlType type;

			public string name;

			public int version;

			public int checksum;
		}

		private BundleInfo target;

		private bool isWorking;

		private LoadSucceed loadSucceed;

		private LoadFailed loadFailed;

		private static Queue<BundleInfo> queue = new Queue<BundleInfo>();

		public static string url { get; set; }

		public static int errorCount { get; private set; }

		public Loader(LoadSucceed loadSucceed_, LoadFailed loadFailed_)
		{
			target = null;
			isWorking = false;
			loadSucceed = loadSucceed_;
			loadFailed = loadFailed_;
		}

		/// <summary>
		/// Only enqueues; nothing starts until some instance's Execution is polled.
		/// </summary>
		public static void Add(DlType type__, string bundleName, int bundleVersion, int checksum__)
		{
			queue.Enqueue(new BundleInfo
			{
				type = type__,
				name = bundleName,
				version = bundleVersion,
				checksum = checksum__
			});
		}

		/// <summary>
		/// Resets all shared static state, including errorCount, so any count still needed must be
		/// read before calling this.
		/// </summary>
		public static void Clear()
		{
			queue.Clear();
			url = string.Empty;
			errorCount = 0;
		}

		public static int Count()
		{
			return queue.Count;
		}

		/// <summary>
		/// Returns true while this loader is busy or has just started a bundle, and false only when
		/// it is idle and the shared queue is empty. A poller can therefore treat "every loader
		/// returned false" as finished.
		/// </summary>
		public bool Execution()
		{
			if (isWorking)
			{
				return true;
			}
			if (queue.Count == 0)
			{
				return false;
			}
			isWorking = true;
			target = queue.Dequeue();
			AssetBundleVersion assetBundleVersion = new AssetBundleVersion(target.name, target.version, target.checksum);
			Util.AssetBundleDiskCacheOnly(assetBundleVersion, delegate
			{
				// The callback runs before isWorking is cleared, so this loader cannot pick up new
				// work during it. A failed bundle is not re-queued; it only raises errorCount.
				loadSucceed(target.type, target.name, target.version);
				isWorking = false;
			}, delegate
			{
				loadFailed(target.type, target.name);
				isWorking = false;
				errorCount++;
			});
			return true;
		}
	}

	protected Loader[] loaders;

	protected int totalDwnloadCount;

	/// <summary>
	/// Compared with '&gt;', so the error path is taken only from the eleventh failure on.
	/// </summary>
	protected int downloadErrorLimit = 10;

	protected Dictionary<string, object> dictDownloaded = new Dictionary<string, object>();

	protected Dictionary<string, object> dictDownloadedAudio = new Dictionary<string, object>();

	/// <summary>
	/// True when either the bundle list or the audio list has any entry that is missing, outdated
	/// or not in the disk cache.
	/// </summary>
	protected bool IsDownload()
	{
		Dictionary<string, object> dict = GamePlayerPrefs.GetDict(GamePlayerPrefs.AssetBundleDownloadType1);
		Dictionary<string, AssetBundleVersion> downLoadList = GetDownLoadList();
		if (CheckDonwloaded(dict, downLoadList))
		{
			return true;
		}
		dict = GamePlayerPrefs.GetDict(GamePlayerPrefs.AssetBundleDownloadTypeAudio);
		Dictionary<string, AudioList.Param> downLoadAudioList = GetDownLoadAudioList();
		if (CheckDonwloaded(dict, downLoadAudioList))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Stops at the first entry whose saved version is absent or differs, or whose bundle is not on
	/// disk. An empty download list therefore yields false.
	/// </summary>
	private bool CheckDonwloaded(Dictionary<string, object> dictDownloaded, Dictionary<string, AssetBundleVersion> downloadList)
	{
		using (Dictionary<string, AssetBundleVersion>.Enumerator enumerator = downloadList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<string, AssetBundleVersion> current = enumerator.Current;
				if (!dictDownloaded.ContainsKey(current.Value.bundle_name))
				{
					return true;
				}
				if (dictDownloaded[current.Value.bundle_name].ToInt() != current.Value.version)
				{
					return true;
				}
				if (!AssetLoader.ExistsDiskCache(current.Value.bundle_name))
				{
					return true;
				}
			}
		}
		return false;
	}

	private bool CheckDonwloaded(Dictionary<string, object> dictDownloaded, Dictionary<string, AudioList.Param> downloadList)
	{
		using (Dictionary<string, AudioList.Param>.Enumerator enumerator = downloadList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<string, AudioList.Param> current = enumerator.Current;
				if (!dictDownloaded.ContainsKey(current.Value.path))
				{
					return true;
				}
				if (dictDownloaded[current.Value.path].ToInt() != current.Value.version)
				{
					return true;
				}
				if (!AssetLoader.ExistsDiskCache(current.Value.path))
				{
					return true;
				}
			}
		}
		return false;
	}

	protected void MakeLoader()
	{
		dictDownloaded = GamePlayerPrefs.GetDict(GamePlayerPrefs.AssetBundleDownloadType1);
		dictDownloadedAudio = GamePlayerPrefs.GetDict(GamePlayerPrefs.AssetBundleDownloadTypeAudio);
		Loader.url = Config.Get("Url", "AssetBundle");
		Dictionary<string, AssetBundleVersion> downLoadList = GetDownLoadList();
		// If even one entry is stale, the whole list is enqueued, not just the stale entries.
		if (CheckDonwloaded(dictDownloaded, downLoadList))
		{
			foreach (KeyValuePair<string, AssetBundleVersion> item in downLoadList)
			{
				Loader.Add(DlType.RunParts, item.Value.bundle_name, item.Value.version, item.Value.checksum);
			}
		}
		Dictionary<string, AudioList.Param> downLoadAudioList = GetDownLoadAudioList();
		if (CheckDonwloaded(dictDownloadedAudio, downLoadAudioList))
		{
			foreach (KeyValuePair<string, AudioList.Param> item2 in downLoadAudioList)
			{
				// Audio entries use the path as their name and checksum_android as their checksum.
				Loader.Add(DlType.Audio, item2.Value.path, item2.Value.version, item2.Value.checksum_android);
			}
		}
		// Taken after both lists are enqueued, so it is the denominator for progress. It is 0 when
		// nothing needed downloading.
		totalDwnloadCount = Loader.Count();
		// Clamps the processor count to 2..4. For example, 8 cores give 4 loaders and 1 core gives
		// 2.
		int num = Mathf.Max(2, Mathf.Min(SystemInfo.processorCount, 4));
		loaders = new Loader[num];
		for (int i = 0; i < num; i++)
		{
			loaders[i] = new Loader(LoaderSucceed, LoaderFailed);
		}
	}

	/// <summary>
	/// Builds the bundle list from master data, keeping cosplay animations only for the equipped or
	/// mutate card and supporter animations only for the equipped character. Every other type is
	/// always kept. Dictionary.Add throws if two rows share a bundle_name.
	/// </summary>
	private Dictionary<string, AssetBundleVersion> GetDownLoadList()
	{
		Dictionary<string, AssetBundleVersion> dictionary = new Dictionary<string, AssetBundleVersion>();
		int @int = GameData.userData.GetInt(Api.Key.EquipCardID);
		int int2 = GameData.userData.GetInt(Api.Key.EquipCharacterID);
		int int3 = GameData.userData.GetInt(Api.Key.MutateCardID);
		using (List<Dictionary<string, string>>.Enumerator enumerator = GameData.masterData.GetList("asset_bundle_version").GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				AssetBundleVersion assetBundleVersion = (AssetBundleVersion)enumerator.Current;
				switch (assetBundleVersion.type_id)
				{
				case AssetBundleVersion.TYPE.CosplayAnimation:
					if (!assetBundleVersion.IsCosplayAnimationFromCardId(@int) && !assetBundleVersion.IsCosplayAnimationFromCardId(int3))
					{
						continue;
					}
					break;
				case AssetBundleVersion.TYPE.SupporterAnimation:
					if (!assetBundleVersion.IsSupporterAnimationFromCharacterId(int2))
					{
						continue;
					}
					break;
				}
				dictionary.Add(assetBundleVersion.bundle_name, assetBundleVersion);
			}
		}
		return dictionary;
	}

	private Dictionary<string, AudioList.Param> GetDownLoadAudioList()
	{
		Dictionary<string, AudioList.Param> dictionary = new Dictionary<string, AudioList.Param>();
		AudioList audioList = Resources.Load<AudioList>("AudioXLS/AudioList");
		using (List<AudioList.Sheet>.Enumerator enumerator = audioList.sheets.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				AudioList.Sheet current = enumerator.Current;
				using (List<AudioList.Param>.Enumerator enumerator2 = current.list.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						AudioList.Param param = enumerator2.Current;
						// Entries with version 0 are skipped. A later sheet with the same path
						// overwrites an earlier one.
						if (param.version != 0)
						{
							dictionary[param.path] = param;
						}
					}
				}
			}
		}
		return dictionary;
	}

	public void LoaderSucceed(DlType type, string name, int version)
	{
		switch (type)
		{
		case DlType.RunParts:
			// Records the downloaded version under the same key that CheckDonwloaded looks up on
			// the next run.
			dictDownloaded[name] = version;
			break;
		case DlType.Audio:
			dictDownloadedAudio[name] = version;
			break;
		}
	}

	/// <summary>
	/// Removing the entry makes the next CheckDonwloaded treat this item as missing, so it is
	/// fetched again later.
	/// </summary>
	public void LoaderFailed(DlType type, string name)
	{
		switch (type)
		{
		case DlType.RunParts:
			if (dictDownloaded.ContainsKey(name))
			{
				dictDownloaded.Remove(name);
			}
			break;
		case DlType.Audio:
			if (dictDownloadedAudio.ContainsKey(name))
			{
				dictDownloadedAudio.Remove(name);
			}
			break;
		}
	}

	protected void CleanUp()
	{
		AssetLoader.UnloadAll();
		AudioPlayer.ClearCache();
		// The second Collect picks up objects whose finalizers ran during
		// WaitForPendingFinalizers.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
	}
}
