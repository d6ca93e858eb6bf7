/*
 * Logs managed-heap usage and garbage-collection activity once a second for device debugging.
 * StartProfiling creates a single host object kept across scene loads. Its coroutine calls
 * CreateReport in an endless loop and sends the text to DeviceDebug.Log.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;

#region 開発Device設定
public class MemoryInfo : MonoBehaviour {
	const int KibiByte = 1024;
	const int MebiByte = 1048576;

	long currentlyAllocated;
	long peekAllocated;
	long collectCount;
	float collectFrequency;
	float lastCollectTime;

	static GameObject self;

	public static void StartProfiling() {
		// The static self turns repeat calls into no-ops, so only one profiler runs.
		if(self != null) {
			return;
		}

		self = new GameObject("MemoryProfiler__");
		var prof = self.AddComponent<MemoryInfo>();
		DontDestroyOnLoad(self);
		prof.StartProfilingImpl();
	}

	void StartProfilingImpl() {
		StartCoroutine("ReportUpdate");
	}

	IEnumerator ReportUpdate() {
		for (;;) {
			DeviceDebug.Log(CreateReport());
			yield return new WaitForSeconds(1.0f);
		}
	}

	string CreateReport() {
		currentlyAllocated = System.GC.GetTotalMemory(false);
		// Keeps the largest allocation seen in any report.
		peekAllocated = peekAllocated >= currentlyAllocated ? peekAllocated : currentlyAllocated;
		int currentCollectionCount = System.GC.CollectionCount(0);
		// Frequency is the time between the last two reports that saw the gen-0 count rise. The
		// first value counts from startup, because lastCollectTime starts at 0.
		if(currentCollectionCount > collectCount) {
			float now = Time.realtimeSinceStartup;
			collectFrequency = now - lastCollectTime;
			lastCollectTime = now;
			collectCount = currentCollectionCount;
		}

		System.Text.StringBuilder str = new System.Text.StringBuilder();
		str.Append("-------------------------------------\n");
		// Bytes are divided by 1,048,576, so 3,145,728 bytes prints as 3.00 MiB.
		str.Append(string.Format("Currently Allocated  : {0,6:0.00} MiB\n", currentlyAllocated / (double)MebiByte));
		str.Append(string.Format("Peek Allocated       : {0,6:0.00} MiB\n", peekAllocated / (double)MebiByte));
		str.Append(string.Format("Collection Count     : {0,6} Counts\n", collectCount));
		str.Append(string.Format("Collection Frequency : {0,5:0.00} sec\n", collectFrequency));
		str.Append("-------------------------------------\n");
		return str.ToString();
	}
}
#endregion
