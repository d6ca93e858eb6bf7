/*
 * Places one slot's marker on a gauge and its cosplay icon along the bottom of the screen. Start
 * instantiates the icon prefab and sets the plate depth, swallowing any exception. Init uses
 * iconSprite, so it must run after Start; it positions both objects once and fills the icon.
 */
using UnityEngine;

public class BattlePlayerMissionGauge : MonoBehaviour {

	public GameObject	iconSprite;
	public int			cosplayId	= 1000;
	public bool			myPlayer;
	public int			slot		= 1;
	public int			playerCount = 4;

	bool initialization;

	void Start()
	{
		try {
			var load	= Resources.Load("Prefabs/Battle/CosplayIcon");
			iconSprite	= Instantiate(load) as GameObject;
			iconSprite.name = string.Format("CosplayIcon_{0}", slot );

			var icon	= iconSprite.transform.FindChild("CosplayIconSprite").gameObject;
			var plate	= icon.transform.FindChild("Player").gameObject;
			var depth	= plate.GetComponent<UISprite>();
			depth.depth = 1;
		}
		catch{}
	}

	public void Init()
	{
		if(!initialization) {
			// Positions spread slots evenly; with playerCount 4 and slot 1, x is -19 + 38/5 =
			// -11.4, and the icon x is -638 + 1120/5 + 3.5 = -410.5.
			gameObject.transform.localPosition = new Vector3(-19.0f + (38.0f / (playerCount + 1)) * slot,0, 1.0f);
			iconSprite.gameObject.transform.localPosition = new Vector3(-638.0f + (1120.0f / (playerCount + 1)) * slot + slot * 3.5f,
																		-250.0f,0);
			var icon			= iconSprite.transform.FindChild("CosplayIconSprite").gameObject;
			AtlasChangeCosplay.DrawCosplayId(icon, cosplayId, AtlasChangeCosplay.TYPE.Icon);
			var You				= icon.transform.FindChild("You").gameObject;
			You.SetActive(myPlayer);
			var plate			= icon.transform.FindChild("Player").gameObject;
			// The own player shows the "You" child instead of the numbered plate.
			if (myPlayer) {
				plate.SetActive(false);
			}
			var uiSprite		= plate.GetComponent<UISprite>();
			// Slot 2 selects the sprite "ico_2p".
			uiSprite.spriteName = string.Format("ico_{0}p", slot );

			initialization		= true;
		}
	}
}
