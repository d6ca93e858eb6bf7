/*
 * Tracks UFO event points and per-event counts, adding a bonus chosen by the mutated flag. The
 * constructor registers the instance in RefCache and spawns an emitter prefab; SetMaxEventPoint
 * must run before points are added or shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UFOEvent : IEvent
{
	private EventPointTextAdapter adapter;
	private int additionalPointNormal;
	private int additionalPointMutate;

	public UFOEvent()
	{
		count = new EventCount();

		RefCache.Set("UFOEvent", this);

		GameObject requestedObj = Resources.Load<GameObject>("Prefabs/Factorys/FeintUFOEmitter");
		UnityEngine.Object.Instantiate(requestedObj);
	}

	void IEvent.Execution(int eventNo)
	{
		if (ufoPoints.Count > 0)
		{
			// eventNo keys both the points table and EventCount, whose tables only hold keys 1 to
			// 4.
			point.Add(ufoPoints[eventNo] + additionalPoint);
			count.CountUp(eventNo);
		}
	}

	public EventPoint point { get; private set; }

	public EventCount count { get; private set; }

	public bool isMutated { get; private set; }

	public bool isRareUp { get; private set; }

	private Dictionary<int, int> ufoPoints
	{
		get { return RunParameter.instance.addEventPoint; }
	}

	private int additionalPoint
	{
		get { return !isMutated ? additionalPointNormal : additionalPointMutate; }
	}

	public void SetSpriteText(SpriteText renderer)
	{
		if (point != null)
		{
			adapter = new EventPointTextAdapter(renderer, point);
		}
	}

	public void SetMaxEventPoint(long value)
	{
		// Only the first call creates the point store; later calls leave its cap unchanged.
		point = point ?? new EventPoint(value);
	}

	public void SetAdditionalPoint(int normalValue, int mutateValue)
	{
		additionalPointNormal = normalValue;
		additionalPointMutate = mutateValue;
	}

	public void SetMutated()
	{
		isMutated = true;
		// Mutation is one-way and also switches EventCount to its second table.
		count.isMutated = true;
	}

	public void SetRareUp()
	{
		isRareUp = true;
	}
}
