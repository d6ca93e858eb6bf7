using UnityEngine;

/// <summary>
/// The garapon lottery after the battle: one turn for each coupon won. A turn starts the wheel's
/// animation, whose events call tamaOut when the ball drops and tamaEndCheak when the turn ends
/// (through GaraponMainScript on the wheel). Then the next turn is offered, or with none left the
/// OK button comes up.
/// </summary>
public class GaraponScript : MonoBehaviour
{
	private GaraponController controller;
	private Animator wheel;
	private GaraponCameraScript garaponCamera;
	// 残りの回数
	private int count;

	void Start()
	{
		controller = GameObject.Find("GaraponController").GetComponent<GaraponController>();
		wheel = GetComponentInChildren<GaraponMainScript>().GetComponent<Animator>();
		garaponCamera = FindObjectOfType<GaraponCameraScript>();
	}

	public void GaraponStart()
	{
		count = controller.garaponCoupon;
		NextTurn();
	}

	public void StartAnimation()
	{
		AudioPlayer.PlaySE("Garapon");
		garaponCamera.startPlay();
		wheel.speed = 1f;
	}

	public void tamaOut()
	{
		count--;
		AudioPlayer.PlaySE("GetItem");
	}

	public void tamaEndCheak()
	{
		wheel.speed = 0f;
		garaponCamera.stopPlay();
		NextTurn();
	}

	private void NextTurn()
	{
		if (count > 0) {
			controller.ShowGaraponMore(count);
			return;
		}
		controller.garaponResult = true;
		controller.ShowGaraponButton();
	}
}
