/*
 * Runs registered actions every frame from one hidden GameObject created on the first Add. Adds
 * and removals are queued and applied around each pass. Pending adds join before the actions run
 * and pending removals leave after, so an action removed this frame still runs once more.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UpdateProxy : MonoBehaviour
{
	private static List<Action> actions = new List<Action>() { Capacity = 2048 };
	private static List<Action> appends = new List<Action>() { Capacity = 512 };
	private static List<Action> removes = new List<Action>() { Capacity = 1024 };
	private static GameObject self;

	public static void Add(Action action)
	{
		if (action == null)
		{
			return;
		}
		// Only pending adds are checked, so an action already in actions can be added again and
		// then runs once per copy.
		if (appends.Contains(action))
		{
			return;
		}
		if (self == null)
		{
			self = new GameObject("UpdateProxy__");
			self.AddComponent<UpdateProxy>();
		}
		appends.Add(action);
	}

	public static void Remove(Action action)
	{
		if (action == null)
		{
			return;
		}
		if (removes.Contains(action))
		{
			return;
		}
		removes.Add(action);
	}

	void OnDestroy()
	{
		appends.Clear();
		actions.Clear();
		removes.Clear();
		self = null;
	}

	void Update()
	{
		AppendAll();
		UpdateAll();
		RemoveAll();
	}

	private void UpdateAll()
	{
		for (int i = 0; i < actions.Count; ++i)
		{
			actions[i]();
		}
	}

	private void AppendAll()
	{
		for (int i = 0; i < appends.Count; ++i)
		{
			actions.Add(appends[i]);
		}
		appends.Clear();
	}

	private void RemoveAll()
	{
		for (int i = 0; i < removes.Count; ++i)
		{
			actions.Remove(removes[i]);
		}
		removes.Clear();
	}
}
