/*
 * Bobs the tap hand between two local positions once per second using real time, so it keeps
 * moving while timeScale is 0.
 */
using UnityEngine;

// TapAnmimation で、揺らしてるだけの処理
public class TapAnimation : MonoBehaviour
{
	public Vector3 topPosition = new Vector3(10.0f, -0.5f, 10.0f);
	public Vector3 buttomPosition = new Vector3(10.0f, -2.0f, 10.0f);

	void Update()
	{
		transform.localPosition = Vector3.Slerp(
			topPosition,
			buttomPosition,
			Mathf.PingPong(Time.realtimeSinceStartup, 0.5f)*2
			);
	}
}
