/*
 * Plays the result sequence. Once Show hands over the galaxy data, it waits, starts the spotlight
 * effect, then reveals the counter running up to the total points. The counter's end callback
 * restarts the spotlight, and the effect's end callback reveals the OK button after 1.5 seconds.
 * Closing either swaps in the reward panel within the same dialog or closes the dialog directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GalaxyResult : DialogBase {
	GalaxyData galaxyData;
	GameObject buttonOk;
	SpriteCountNumber spriteCounter;
	galaxySpotlightEffectScript spotLightEffect;
	
	/// <summary>
	/// Awake
	/// </summary>
	protected override void Awake()
	{
		// カウンター
		this.spriteCounter = transform.FindChild("BG/RecordPoint").GetComponent<SpriteCountNumber>();
		// Callbacks are wired here, before Show can start the sequence. The counter and OK button
		// stay hidden until their step comes.
		this.spriteCounter.endOfCounter = EndOfCounter;
		this.spriteCounter.gameObject.SetActive(false);

		this.buttonOk = transform.FindChild("BG/button1").gameObject;
		UIEventListener.Get(this.buttonOk).onClick = this.Close;
		this.buttonOk.SetActive(false);

		GameObject go = transform.FindChild("GalaxySpotlightEffect").gameObject;
		this.spotLightEffect = go.GetComponent<galaxySpotlightEffectScript>();
		this.spotLightEffect.callbackFunc = CallbackEffectEnd;
	}

	/// <summary>
	/// 表示
	/// </summary>
	public void Show(GalaxyData galaxyData__)
	{
		this.galaxyData =  galaxyData__;
		StartCoroutine(SetCounter(galaxyData.pointAll));
	}

	/// <summary>
	/// 累計ptの表示
	/// </summary>
	IEnumerator SetCounter(long number)
	{
		yield return null;

		yield return new WaitForSeconds(1f);

		spotLightEffect.onAnimeStart();

		yield return new WaitForSeconds(0.5f);

		this.spriteCounter.number = number;
		this.spriteCounter.gameObject.SetActive(true);
	}
	
	

	/// <summary>
	/// カウンターの終了コールバック
	/// </summary>
	void EndOfCounter()
	{
		spotLightEffect.onAnimeStart();
	}
	void CallbackEffectEnd()
	{
		StartCoroutine("EffectEnd");
	}
	IEnumerator EffectEnd()
	{
		yield return null;

		yield return new WaitForSeconds(1.5f);

		this.buttonOk.SetActive(true);

	}

	/// <summary>
	/// Given to the reward panel as its close callback. It calls base.Close directly, so the
	/// overridden Close does not open the reward panel again.
	/// </summary>
	void CloseFunc()
	{
		base.Close(gameObject);
	}
	/// <summary>
	/// 閉じる
	/// </summary>
	public override void Close(GameObject go)
	{
		// The reward panel replaces the background only when this is the event's last result and
		// the player joined. In every other case the dialog closes at once.
		if(this.galaxyData.eventLastResult && this.galaxyData.IsJoinEvent()){
			GameObject bg = transform.FindChild("BG").gameObject;
			GameObject ufoReward = transform.FindChild("UfoResultReward").gameObject;

			GalaxyResultReward galaxyResultReward = ufoReward.GetComponent<GalaxyResultReward>();
			galaxyResultReward.closeFunc = CloseFunc;

			bg.SetActive(false);
			ufoReward.SetActive(true);
			galaxyResultReward.Show(this.galaxyData);
		}else{
			base.Close(go);
		}
	}
}
