/*
 * Shows whether a fever special time is active, with a countdown label, by observing a
 * CountDownTimer. Start creates the timer and calls SetCountDown. Each notification rewrites the
 * remaining-time text, and once the value reaches zero SetCountDown checks the current special
 * time again, restarting the countdown or switching to the normal icon.
 */
using UnityEngine;

public class GalaxyStart : MonoBehaviour, IObserver {
	public GalaxyStart() {
	}

	/* カウントダウン時のGetCurrentValue */
	void IObserver.OnNotify() {

		if(source.currentValue > 0L) {
			// The remaining value is cast to int before being formatted.
			ufoFeverLast.text = L10n.Format("あと{0}", Util.LastTimeText((int)source.currentValue, false));
		} else {
			SetCountDown();
		}
	}

	/* カウンター */
	private CountDownTimer source__;
	/// <summary>
	/// The setter detaches from any previous timer before attaching to the new one. Assigning null,
	/// as OnDestroy does, only detaches.
	/// </summary>
	public CountDownTimer source {
		private get { return source__; }
		set {
			if(source__ != null) {
				source__.RemoveObserver(this);
                source__ = null;
			}

			if(value != null) {
				value.AddObserver(this);
				source__ = value;
			}
		}
	}

	private GameObject ufoNormal;
	private GameObject ufoFever;
	private UILabel ufoFeverLast;

	private void Awake() {
		ufoNormal = transform.FindChild("Fever/IconUfoNormal").gameObject;
		ufoFever = transform.FindChild("Fever/IconUfoFever").gameObject;
		ufoFeverLast = transform.FindChild("Time/LabelTime").GetComponent<UILabel>();

		ufoFeverLast.parent.gameObject.SetActive(false);
		ufoNormal.SetActive(false);
		ufoFever.SetActive(false);

	}

	private void Start() {
		source = new CountDownTimer();
		SetCountDown();
	}

	private void SetCountDown() {
		ufoFeverLast.text = string.Empty;

		// ファーバー中か
		GalaxySpecialtime specialtime = GalaxyData.TargetSpecialTime();
		if(specialtime != null) {

			// カウントダウン開始
			source.Refresh(specialtime.NextTimeStamp());

			// 有効か
			if(specialtime.IsEnable()) {
				ufoFeverLast.parent.gameObject.SetActive(true);
				ufoNormal.SetActive(false);
				ufoFever.SetActive(true);

				return;
			}
		}

		// ファーバーじゃない
		ufoFeverLast.parent.gameObject.SetActive(false);
		ufoFever.SetActive(false);
		ufoNormal.SetActive(true);
	}

	private void OnDestroy() {
		source = null;
	}
}
