/*
 * Costume list opened from the pre-battle screen, adapting the shared Cosplay list through its
 * overrides. Its sort settings live under battle-specific preference keys. SetSortDefault seeds
 * and reads them, and SaveSortRare and SetSortSkillParameter write and re-read them. Closing tells
 * the pre-battle scene controller to refresh its costume before the base close runs. Detail
 * dialogs open on the battle effect tab without mutation.
 */
using UnityEngine;

public class PreBtlCosplay : Cosplay {
	private PreBattleSceneController sceneController;

	/// <summary>
	/// Each missing key is first saved with its default (skill 0, tab 1, only-owned false), so the
	/// Get that follows always finds a value. If a stored value fails to parse, the catch
	/// overwrites all four keys with defaults, rarity 1 included. Fields already read before the
	/// failure keep their values.
	/// </summary>
	protected override void SetSortDefault(){
		try {
			if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.BattleCosplaySortRare)) {
				selectedRare = int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.BattleCosplaySortRare));
			}

			if(!GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortBattleCosplaySkill)){
	        	GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleCosplaySkill, 0.ToString());
			}
			sortSkillCategory = int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleCosplaySkill));

			if(!GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortBattleCosplayTab)){
	        	GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleCosplayTab, 1.ToString());
			}
			sortSkillKind = int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleCosplayTab));

			if(!GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortBattleCosplayOnlyHas)){
	        	GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleCosplayOnlyHas, "false");
			}
			sortIsHas = bool.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleCosplayOnlyHas));
        } catch {
			GamePlayerPrefs.Save(GamePlayerPrefs.BattleCosplaySortRare, "1");
			GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleCosplaySkill, 0.ToString());
			GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleCosplayTab, 1.ToString());
			GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleCosplayOnlyHas, "false");
		}
	}

	protected override void OpenSortChange(){
		GameObject go = DialogController.Open (gameObject, "SortChange", false);
		// The battle sort component is added to the dialog child and then fetched back. Its close
		// callback goes to OnClickViewScroll and its refresh callback to OnClickSortClose, and it
		// is drawn in costume mode.
		go.transform.FindChild (DialogBase.childName).gameObject.AddComponent<SortChangeBattle>();
		SortChange sortChange = go.transform.FindChild (DialogBase.childName).GetComponent<SortChangeBattle> ();
		sortChange.delegateClickClose = new DelegateClickClose (OnClickViewScroll);
		sortChange.delegateClickRefresh = new DelegateClickRefresh (OnClickSortClose);
		sortChange.Draw (SortChange.SortType.Cosplay);
	}

	protected override void SetButtonCommon(){
		GameObject closeButton = gameObject.transform.FindChild ("BG/ButtonClose").gameObject;
		UIEventListener.Get (closeButton).onClick = this.Close;
	}

	protected override bool IsMutate(){
		return false;
	}

	protected override void Start(){
		// The scene controller is found by object name before base.Start runs. Close needs it to
		// report the chosen costume.
		sceneController = GameObject.Find ("PreBattleSceneController").GetComponent<PreBattleSceneController> ();
		base.Start ();
	}

	/// <summary>
	/// クローズボタン押下イベント.
	/// </summary>
	/// <param name="go">Go.</param>
	public override void Close(GameObject go) {
		sceneController.ChengeCosplay();
		base.Close (go);
	}

	protected override void OpenCosplayDetail(int cosplayId) {
		GameObject go = DialogController.Open (gameObject, "CosplayDetail", false);
		GameObject child = go.transform.FindChild ("DialogChild").gameObject;
		CosplayDetail detail = child.GetComponent<CosplayDetail> ();
		detail.clickCloseCosplayDetail = OnClickCloseCosplayDetail;
		detail.SetCosplayID (cosplayId, CosplayBoxEffect.Tab.Battle, false);
	}

	protected override void SaveSortRare(){
		GamePlayerPrefs.Save (GamePlayerPrefs.BattleCosplaySortRare, selectedRare.ToString());
	}

	protected override void SetSortSkillParameter(){
		// Reads the keys without defaults, so it relies on SetSortDefault or the sort dialog
		// having stored them first.
		sortSkillCategory = int.Parse (GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleCosplaySkill));
		sortSkillKind = int.Parse (GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleCosplayTab));
		sortIsHas = bool.Parse (GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleCosplayOnlyHas));
	}

}
