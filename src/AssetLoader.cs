using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using UnityEngine;


public class AssetLoader {
	
    public delegate void Succeed(AssetBundle bundle, bool fromCache);
    public delegate void DownloadSucceed(bool fromCache);
    public delegate void Failed(string errorMessage);
    public delegate IEnumerator SucceedAsync(AssetBundle bundle, bool fromCache);

	private enum URIType {
		StreamingAssets,
		Download
	};

	const float DefaultTimeoutSeconds = 60.0F;

	static AssetBundleValidator validator;
    static HashSet<string> taskSet = new HashSet<string>();
    public static bool isRunning { get { return taskSet.Count > 0; } }


	private class AssetBundleCache {

		private AssetBundleCache() {
			store = new Dictionary<string, AssetBundle>();
            
		}

		private static volatile AssetBundleCache instance__;
		private static System.Object syncRoot__ = new System.Object();
		public static AssetBundleCache instance {
			get {
				if ( instance__ == null ) {
					lock ( syncRoot__ ) {
						if ( instance__ == null ) {
							instance__ = new AssetBundleCache();
						}
					}
				}
				return instance__;
			}
		}

		private Dictionary<string, AssetBundle> store {get;set;}

		public static void Set(string key, AssetBundle bundle) {
			instance.SetImpl(key, bundle);
		}

		public static AssetBundle Get(string key) {
			return instance.GetImpl(key);
		}

		public static bool Contains(string key) {
			return instance.ContainsImpl(key);
		}

		public static bool Remove(string key) {
			return instance.RemoveImpl(key);
		}

		public static void Clear() {
			instance.ClearImpl();
		}


		private void SetImpl(string key, AssetBundle bundle) {
			store[key] = bundle;
		}

		private AssetBundle GetImpl(string key) {
			return store[key];
		}

		private bool ContainsImpl(string key) {
			return store.ContainsKey(key) && store[key] != null;
		}

		private bool RemoveImpl(string key) {
            if (Contains(key)) {
                store[key].Unload(false);
            }
			return store.Remove(key);
		}

		private void ClearImpl() {
			foreach(var kvp in store) {
                var bundle = kvp.Value;
                if (bundle == null) continue;
                bundle.Unload(true);
			}
			this.store.Clear();
		}
	}

    public static void InitializeThreadPool() {
        ThreadPool.SetMinThreads(SystemInfo.processorCount, SystemInfo.processorCount);
        ThreadPool.SetMaxThreads(SystemInfo.processorCount, SystemInfo.processorCount);
    }
	public static bool ExistsDiskCache(string bundleName) {
		return File.Exists(string.Format("{0}/{1}.ab", Application.temporaryCachePath, bundleName.ToLower()));
	}


	public static bool RemoveInvalidAssetBundleAsync(Dictionary<string, int> checksumPairList) {
		if (validator == null) {
			validator = new AssetBundleValidator(checksumPairList);
			return true;
		}
		if (validator.isRunning) {
			return true;
		}
		validator = null;
		return false;
	}

    public static void CleanTemporaryFile() {
        Caching.CleanCache();

        var files = Directory.GetFiles(Application.temporaryCachePath, "*.temporary", SearchOption.TopDirectoryOnly);
        foreach (var file in files) {
            File.Delete(file);
        }
	}


    public static void DiskCacheOnly (string baseURL, string bundleName, int version, int checksum, DownloadSucceed succeed, Failed failed) {
        DiskCacheOnly (baseURL, bundleName, version, checksum, succeed, failed, DefaultTimeoutSeconds);
	}

    public static void DiskCacheOnly (string baseURL, string bundleName, int version, int checksum, DownloadSucceed succeed, Failed failed, float timeout) {
        StartDiskCache(baseURL, bundleName.ToLower (), version, checksum, succeed, failed, timeout);
	}

    public static void LoadAsync(string baseURL, string bundleName, int version, int checksum, Succeed succeed, Failed failed) {
        LoadAsync(baseURL, bundleName, version, checksum, succeed, failed, DefaultTimeoutSeconds);
	}

    public static void LoadAsync (string baseURL, string bundleName, int version, int checksum, Succeed succeed, Failed failed, float timeout) {
        bundleName = bundleName.ToLower ();

		if ( AssetBundleCache.Contains(bundleName) ) {
            succeed(AssetBundleCache.Get(bundleName), true);
			return;
		} 

        if (taskSet.Contains(bundleName)) {
            StartDownloadWait(bundleName, succeed, failed);
        }
        else {
            taskSet.Add(bundleName);
            StartDownload(baseURL, bundleName, version, checksum, succeed, failed, timeout);
        }
	}

    public static void LoadAsync (string baseURL, string bundleName, int version, int checksum, SucceedAsync succeed, Failed failed) {
        LoadAsync(baseURL, bundleName, version, checksum, succeed, failed, DefaultTimeoutSeconds);
	}

    public static void LoadAsync (string baseURL, string bundleName, int version, int checksum, SucceedAsync succeed, Failed failed, float timeout) {
        bundleName = bundleName.ToLower ();

		if ( AssetBundleCache.Contains(bundleName) ) {
			CoroutineProxy.ExecutionBeyondScene(succeed(AssetBundleCache.Get(bundleName), true));
			return;
		} 

        if (taskSet.Contains(bundleName)) {
            StartDownloadWait(bundleName, succeed, failed);
        }
        else {
            taskSet.Add(bundleName);
            StartDownload(baseURL, bundleName, version, checksum, succeed, failed, timeout);
        }
	}

	public static void Unload(string bundleName) {
        if (taskSet.Contains(bundleName.ToLower())) {
			return;
		}
		AssetBundleCache.Remove(bundleName.ToLower());
	}

	public static void UnloadAll() {
		if (isRunning) {
			return;
		}
		AssetBundleCache.Clear();
	}


    private static string stringFormatBase { 
        get {
#if ASSET_LOADER_CLIENTRESOURCE_ENABLE
            return "{0}/{1}.android.unity3d?v={2}";
#else
            return "{0}/{1}.android.unity3d?v={2}";
#endif
        }
    }




	private static void StartDiskCache(string baseURL, string bundleName, int version, int checksum, DownloadSucceed succeed, Failed failed, float timeout) {
		var url = string.Format(stringFormatBase, baseURL, bundleName, version);
        CoroutineProxy.ExecutionBeyondScene(DiskCacheImpl(url, bundleName, checksum, succeed, failed, timeout));
	}

	private static IEnumerator DiskCacheImpl(string url, string bundleName, int checksum, DownloadSucceed succeed, Failed failed, float timeout) {

        // Claimed under its own key: a LoadAsync of the bundle does not wait on this, which never
        // fills the memory cache.
        var task = bundleName + ".ab";
        while (taskSet.Contains(bundleName) || taskSet.Contains(task)) {
            yield return null;
        }
        taskSet.Add(task);

        using (new ScopeGuard(() => {taskSet.Remove(task);})) {
            
            using (var www = new WWW(url)) {

                var downloader = DownloadAndDiskCaching(www, bundleName, checksum, timeout);
                yield return CoroutineProxy.ExecutionBeyondScene(downloader);
                var errorMessage = downloader.Current as string;
                downloader = null;
                if (!string.IsNullOrEmpty (errorMessage)) {
                    failed (errorMessage);
                    yield break;
                }
                succeed(false);
			}
        }
	}

    private static void StartDownload(string baseURL, string bundleName, int version, int checksum, Succeed succeed, Failed failed, float timeout) {
		var url = string.Format(stringFormatBase, baseURL, bundleName, version);
        CoroutineProxy.ExecutionBeyondScene(DownloadImpl(url, bundleName, checksum, succeed, failed, timeout));
	}

    private static IEnumerator DownloadImpl(string url, string bundleName, int checksum, Succeed succeed, Failed failed, float timeout) {

        using (new ScopeGuard(() => {taskSet.Remove(bundleName);})) {

            // ディスクキャッシュ済みAssetBundleを読み込む
            var abcRequest = GetAssetBundleCreateRequest(bundleName);
            if (abcRequest != null) {
                yield return abcRequest;
                var assetBundle = abcRequest.assetBundle;
                abcRequest = null;
                if (assetBundle != null) {
                    AssetBundleCache.Set(bundleName, assetBundle);
                    succeed(assetBundle, false);
                    yield break;
                }
            }

            using (var www = new WWW(url)) {

                var downloader = DownloadAndDiskCaching(www, bundleName, checksum, timeout);
                yield return CoroutineProxy.ExecutionBeyondScene(downloader);
                var errorMessage = downloader.Current as string;
                downloader = null;
                if (!string.IsNullOrEmpty (errorMessage)) {
                    failed (errorMessage);
                    yield break;
                }
                var assetBundle = www.assetBundle;
                if (assetBundle == null) {
                    errorMessage = "Create AssetBundle Failed.";
                    failed (errorMessage);
                    yield break;
                }
                AssetBundleCache.Set(bundleName, assetBundle);
                succeed(assetBundle, false);
			}
        }
	}

    private static void StartDownload(string baseURL, string bundleName, int version, int checksum, SucceedAsync succeed, Failed failed, float timeout) {
		var url = string.Format(stringFormatBase, baseURL, bundleName, version);
        CoroutineProxy.ExecutionBeyondScene(DownloadImpl(url, bundleName, checksum, succeed, failed, timeout));
	}

    private static IEnumerator DownloadImpl(string url, string bundleName, int checksum, SucceedAsync succeed, Failed failed, float timeout) {

        using (new ScopeGuard(() => {taskSet.Remove(bundleName);})) {

            // ディスクキャッシュ済みAssetBundleを読み込む
            var abcRequest = GetAssetBundleCreateRequest(bundleName);
            if (abcRequest != null) {
                yield return abcRequest;
                var assetBundle = abcRequest.assetBundle;
                abcRequest = null;
                if (assetBundle != null) {
                    AssetBundleCache.Set(bundleName, assetBundle);
                    yield return CoroutineProxy.ExecutionBeyondScene(succeed(assetBundle, false));
                    yield break;
                }
            }

            using (var www = new WWW(url)) {

                var downloader = DownloadAndDiskCaching(www, bundleName, checksum, timeout);
                yield return CoroutineProxy.ExecutionBeyondScene(downloader);
                var errorMessage = downloader.Current as string;
                downloader = null;
                if (!string.IsNullOrEmpty (errorMessage)) {
                    failed (errorMessage);
                    yield break;
                }
                var assetBundle = www.assetBundle;
                if (assetBundle == null) {
                    errorMessage = "Create AssetBundle Failed.";
                    failed (errorMessage);
                    yield break;
                }
                AssetBundleCache.Set(bundleName, assetBundle);
                yield return CoroutineProxy.ExecutionBeyondScene(succeed(assetBundle, false));
			}
        }
    }

    private static void StartDownloadWait(string bundleName, Succeed succeed, Failed failed) {
        CoroutineProxy.ExecutionBeyondScene(DownloadWaitImpl(bundleName, succeed, failed));
    }

    private static IEnumerator DownloadWaitImpl(string bundleName, Succeed succeed, Failed failed) {
        while (taskSet.Contains(bundleName)) {
            yield return null;
        }

        if (!AssetBundleCache.Contains(bundleName)) {
            // Downloadの処理でエラーが発生した
            failed("Before processing error.");
            yield break;
        }

        succeed(AssetBundleCache.Get(bundleName), true);
    }

    private static void StartDownloadWait(string bundleName, SucceedAsync succeed, Failed failed) {
        CoroutineProxy.ExecutionBeyondScene(DownloadWaitImpl(bundleName, succeed, failed));
    }

    private static IEnumerator DownloadWaitImpl(string bundleName, SucceedAsync succeed, Failed failed) {
        while (taskSet.Contains(bundleName)) {
            yield return null;
        }

        if (!AssetBundleCache.Contains(bundleName)) {
            // Downloadの処理でエラーが発生した
            failed("Before processing error.");
            yield break;
        }

        yield return CoroutineProxy.ExecutionBeyondScene(succeed(AssetBundleCache.Get(bundleName), true));
    }

	private static IEnumerator DownloadAndDiskCaching(WWW www, string bundleName, int checksum, float timeout) {
		yield return CoroutineProxy.ExecutionBeyondScene(DownloadCheckForTimeOutWWW (www, timeout));
        var errorMessage = GetDownloadErrorMessage (www);
		if (!string.IsNullOrEmpty(errorMessage)) {
            yield return errorMessage;
			yield break;
		}
        using (var writer = WriteCacheAssetBundleCoroutine(bundleName, www.bytes, checksum)) {
			while(writer.MoveNext()) {
				yield return null;
			}
            if(writer.Current) {
                yield return "CheckSum Error.";
                yield break;            
            }
        }

        yield return string.Empty;
	}

	private static IEnumerator DownloadCheckForTimeOutWWW (WWW www, float timeout) {
		float timelimit = Time.realtimeSinceStartup + timeout;
		while(!www.isDone && timelimit > Time.realtimeSinceStartup) {
			yield return null;
		}
	}

	private static AssetBundleCreateRequest GetAssetBundleCreateRequest(string bundleName) {
        var path = string.Format("{0}/{1}.ab", Application.temporaryCachePath, bundleName).Replace('\\', '/');
		if (File.Exists(path)) {
			return AssetBundle.LoadFromFileAsync(path);
		}
		return null;
	}

	private static IEnumerator<bool> WriteCacheAssetBundleCoroutine(string bundleName, byte[] assetBundleBytes, int checksum) {
        var path = string.Format("{0}/{1}.ab", Application.temporaryCachePath, bundleName).Replace('\\', '/');
		var writer = new AssetBundleWriter(path, assetBundleBytes, checksum);
		while(writer.isRunning) {
			yield return false;
		}
        var isChecksumError = writer.isChecksumError;
		writer = null;
        yield return isChecksumError;
	}

	private static string GetDownloadErrorMessage (WWW www) {
		if (www.error != null) {
			return www.error;
		} else if (!www.isDone) {
			return "Connection TimeOut.";
		}
		return null;
	}



	[System.Diagnostics.Conditional ("ASSET_LOADER_LOGOUT")]
	static void Logout (object message) {
		#if ASSET_LOADER_LOGOUT
		Debug.Log (string.Format ("AssetLoader {0}", message));
		#endif
	}

	[System.Diagnostics.Conditional ("ASSET_LOADER_LOGOUT")]
	static void Logout (object message, UnityEngine.Object context) {
		#if ASSET_LOADER_LOGOUT
		Debug.Log (string.Format ("AssetLoader {0}", message), context);
		#endif
	}

}
