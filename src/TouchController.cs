/*
 * Tracks the first touch as a four-state cycle. It goes from Non to Begin when a touch appears, to
 * Stay on each frame the touch continues, and to End for one frame after it lifts. It then returns
 * to Non or starts a new Begin. Begin also records the start time, the position, and whether a ray
 * from the UI camera hits a 3D collider. Other scripts poll the is* properties, so Begin is
 * visible for exactly one frame.
 */
using UnityEngine;

public class TouchController : MonoBehaviour
{
	private enum TouchState
	{
		Non,
		Begin,
		Stay,
		End
	}

	private TouchState state = TouchState.Non;
	private float beginTime;

	public Vector2 touchPosition { get ; private set; }
	public bool isTouchUI { get; private set; }
	public string recentryHitTag { get; private set; }

	public bool isNon { get { return (state == TouchState.Non); } }
	public bool isBegin { get { return (state == TouchState.Begin); } }
	public bool isStay { get { return (state == TouchState.Stay); } }
	public bool isEnd { get { return (state == TouchState.End); } }
	/// <summary>
	/// Counts from the touch start even during the End frame; only Non returns 0.
	/// </summary>
	public float stayTime { get { return isNon ? 0f : Time.time - beginTime; } }

	private Camera uiCamera;

	private void Start()
	{
		uiCamera = GameObject.Find("RunUICamera").GetComponent<Camera>();
	}

	private void Update()
	{
		switch (state)
		{
			case TouchState.Non:
			case TouchState.End:
				state = UpdateTouchOff();
				break;

			case TouchState.Begin:
			case TouchState.Stay:
				state = UpdateTouchOn();
				break;
		}
	}

	/// <summary>
	/// Input is cleared on resume and on focus loss, so a touch held across the interruption does
	/// not keep its state.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			return;
		}
		ClearInput();
	}

	private void OnApplicationFocus(bool focusStatus)
	{
		if (focusStatus)
		{
			return;
		}
		ClearInput();
	}
	
	private TouchState UpdateTouchOff()
	{
		if (0 < Input.touchCount)
		{
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
			{
				Vector3 worldPosition;
				beginTime = Time.time;
				touchPosition = touch.position;
				worldPosition = new Vector3(touchPosition.x, touchPosition.y, -1);

				RaycastHit hit;
				isTouchUI = Physics.Raycast(uiCamera.ScreenPointToRay(worldPosition), out hit);
				// When nothing is hit, recentryHitTag keeps its earlier value.
				if ((isTouchUI != false) && (hit.transform != null))
				{
					recentryHitTag = hit.transform.tag;
				}

				return TouchState.Begin;
			}
		}
		return TouchState.Non;
	}

	private TouchState UpdateTouchOn()
	{
		if (0 < Input.touchCount)
		{
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				return TouchState.End;
			}
			else
			{
				touchPosition = touch.position;
			}
		}
		else
		{
			return TouchState.End;
		}
		return TouchState.Stay;
	}

	public void ClearInput()
	{
		// (-1, -1) lies outside screen pixel coordinates.
		touchPosition = new Vector2(-1, -1);
		isTouchUI = false;
		recentryHitTag = string.Empty;
		state = TouchState.Non;
		beginTime = 0;
	}
}
