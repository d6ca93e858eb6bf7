/*
 * Grants and expires a coin-addition bonus kept in GameData.userData.additionalStore, through a
 * single lazily created CoinAdditionController. While the bonus is active, Update calls
 * CheckStatus, which resets it once limitTime is before Util.CurrentTime. When it is inactive,
 * CheckStatus starts RequestCoinAddition, which waits 0.25 s and then rebuilds the controller from
 * the stored id, limit and amount if the "isCoinAddition" flag reads true. isRequest stops a
 * second coroutine from starting during that wait. enabled follows isActive, so Update stops while
 * no bonus is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// コイン加算クラス
/// </summary>
public class CoinAddition : MonoBehaviour {
	public	GameObject			parent;

	public	CoinAdditionController	coinAddition	{ get; private set; }
	public	bool				isRequest			{ get; private set; }

	private static GameObject		self__;
	private static CoinAddition		coinAddition__;

	void Awake ()
	{
		coinAddition = new CoinAdditionController ();
		coinAddition.Initialize ();
	}

	void Start()
	{
		// Awake has just reset the controller to inactive, so the component starts disabled until
		// a request activates it.
		enabled = coinAddition.isActive;
	}

	void Update()
	{	
		if (coinAddition.isActive) {
			CheckStatus();
		}
	}

	#region static

	private static string bindObjectName = "CoinAdditionController__";	

	public static CoinAddition GetInstance (GameObject parent)
	{
		// Only the first call creates the object, so later calls return the same instance and
		// ignore their parent argument.
		if (coinAddition__ == null) {
			self__ = new GameObject (bindObjectName);
			self__.AddComponent<CoinAddition> ();
			
			coinAddition__ = self__.GetComponent<CoinAddition> ();
			coinAddition__.parent = parent;
		}

		return coinAddition__;
	}

	private static void UnInitialize()
	{
		if (self__) {
			Destroy  (self__);
		}

		self__ = null;
		coinAddition__ = null;
	}
	
	public static void RefreshStatus()
	{
		if (coinAddition__ == null) {
			return;
		}	

		// Clearing the flag first means the request that CheckStatus may start finds no stored
		// bonus and leaves the controller inactive.
		GameData.userData.additionalStore ["isCoinAddition"] = false;

		coinAddition__.coinAddition.Initialize ();
		coinAddition__.CheckStatus ();
	}
	
	public static bool IsActive()
	{
		if (coinAddition__ == null) {
			return false;
		}
		 
		return coinAddition__.coinAddition.isActive;
	}

	public static CoinAdditionController GetCoinAdditionController()
	{
		if(coinAddition__ == null) {
			// With no instance, callers get a detached controller whose Initialize was never
			// called, so isActive is false and amountList is null.
			return new CoinAdditionController();
		}

		return coinAddition__.coinAddition;
	}

	public static void Destroy ()
	{
		UnInitialize ();
	}
	#endregion

	public void CheckStatus ()
	{
		if (isRequest) {
			return;
		}

		// With limitTime 1000 and a current time of 1001, the bonus is reset and its flag cleared.
		// The check below then starts a request that finds the flag false.
		if (coinAddition.isActive && coinAddition.limitTime < Util.CurrentTime()) {			
			coinAddition.Initialize();
			GameData.userData.additionalStore["isCoinAddition"] = false;
		}

		if (!coinAddition.isActive) {
			StartCoroutine ("RequestCoinAddition");
		}
	}

	private IEnumerator RequestCoinAddition ()
	{
		isRequest = true;
		// Disabling stops Update from calling CheckStatus again while this coroutine waits.
		enabled = false;

		yield return new WaitForSeconds (0.25f);

		Dictionary<string, object> response = null;
		// A missing key or a false flag leaves response null, so the controller stays inactive.
		// bool.Parse throws if the stored value's text is not a boolean.
		if (GameData.userData.additionalStore.ContainsKey ("isCoinAddition") &&
		    bool.Parse (GameData.userData.additionalStore ["isCoinAddition"].ToString ())) {
			response = new Dictionary<string, object> ();
			response ["id"] = GameData.userData.additionalStore ["CoinAdditionId"];
			response ["limit_time"] = GameData.userData.additionalStore ["CoinAdditionLimit"];
			response ["addition_amount"] = GameData.userData.additionalStore ["CoinAdditionAmount"];
		}

		coinAddition.Initialize (response);
		// Writing the result back keeps the stored flag in step with the controller.
		GameData.userData.additionalStore ["isCoinAddition"] = coinAddition.isActive;
		enabled = coinAddition.isActive;
		isRequest = false;
	}
}
