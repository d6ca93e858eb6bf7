// Stand-in for NGUI's UIGrid and UIScrollView: the grid lays its active children out in cells (NGUI's
// default: one horizontal row), the scroll view moves its content against its panel's clipping.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f, cellHeight = 200f;
	public bool repositionNow;

	protected void Start() { Reposition(); }

	protected void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		int x = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(cellWidth * x++, 0f, t.localPosition.z);
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragFinished();
	/// <summary>Called when a drag ends; the Player has no drags.</summary>
	[System.NonSerialized] public OnDragFinished onDragFinished;
	Vector3 mMoved;

	/// <summary>NGUI requires a UIPanel beside a scroll view (RequireComponent).</summary>
	public UIPanel panel { get { UIPanel p = GetComponent<UIPanel>(); return p != null ? p : gameObject.AddComponent<UIPanel>(); } }

	/// <summary>The box around the active child widgets, in this object's space.</summary>
	public Bounds bounds
	{
		get
		{
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = -min;
			foreach (UIWidget w in widgets)
			{
				Vector3 p = transform.InverseTransformPoint(w.transform.position);
				min = new Vector2(Mathf.Min(min.x, p.x - w.width / 2f), Mathf.Min(min.y, p.y - w.height / 2f));
				max = new Vector2(Mathf.Max(max.x, p.x + w.width / 2f), Mathf.Max(max.y, p.y + w.height / 2f));
			}
			return new Bounds((min + max) / 2f, max - min);
		}
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		panel.clipOffset -= new Vector2(relative.x, relative.y);
		mMoved += relative;
	}

	/// <summary>Back to where the content started.</summary>
	public void ResetPosition() { MoveRelative(-mMoved); }
}
