/*
 * Supporter list opened from the pre-battle screen. It adapts Otomo with battle-specific sort
 * keys, a locked status view and the battle status tab as default. Closing works only after a
 * refresh and while no unlock is running. It then tells the pre-battle scene controller to refresh
 * its supporter before the base close.
 */
using UnityEngine;

public class PreBtlOtomo : Otomo {
	private PreBattleSceneController sceneController;

	/// <summary>
	/// Seeds missing keys the same way as the costume list, but without a try block, so a stored
	/// value that fails to parse throws out of this method.
	/// </summary>
	protected override void SetSortDefault(){
		if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.BattleSupporterSortRare)) {
			selectedRare = int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.BattleSupporterSortRare));
		}

		if(!GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortBattleSupporterSkill)){
        	GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleSupporterSkill, 0.ToString());
		}
		sortSkillCategory = int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleSupporterSkill));

		if(!GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortBattleSupporterTab)){
        	GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleSupporterTab, 1.ToString());
		}
		sortSkillKind = int.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleSupporterTab));

		if(!GamePlayerPrefs.KeyExists(GamePlayerPrefs.SortBattleSupporterOnlyHas)){
        	GamePlayerPrefs.Save(GamePlayerPrefs.SortBattleSupporterOnlyHas, "false");
		}
		sortIsHas = bool.Parse(GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleSupporterOnlyHas));
	}

  protected override void Start() {
    sceneController = GameObject.Find ("PreBattleSceneController").GetComponent<PreBattleSceneController> ();
    base.Start();
  }

  protected override void OpenSortChange(){
    GameObject go = DialogController.Open (gameObject, "SortChange", false);
    go.transform.FindChild (DialogBase.childName).gameObject.AddComponent<SortChangeBattle>();
    // Adds and then fetches the battle sort component and draws it in supporter mode. Its close
    // and refresh callbacks return to this list.
    SortChange sortChange = go.transform.FindChild (DialogBase.childName).GetComponent<SortChangeBattle> ();
    sortChange.delegateClickClose = new DelegateClickClose (OnClickViewScroll);
    sortChange.delegateClickRefresh = new DelegateClickRefresh (OnClickSortClose);
    sortChange.Draw (SortChange.SortType.Supporter);
  }

  /// <summary>
	/// クローズボタン押下イベント.
	/// </summary>
	/// <param name="go">Go.</param>
	public override void Close(GameObject go) {
		// Either guard returns without closing: no refresh has happened yet, or an unlock is still
		// running.
		if (!isRefresh) {
			return;
		}
		if (isUnlockExe) {
			return;
		}
		sceneController.ChengeSupporter();
		base.Close (go);
	}

	protected override bool IsSupporterSutatusLock () {
		return true;
	}

	protected override Otomolevel.Tab DefaultStatusTab () {
		return Otomolevel.Tab.Battle;
	}

	protected override void SaveSortRare(){
		GamePlayerPrefs.Save (GamePlayerPrefs.BattleSupporterSortRare, selectedRare.ToString());
	}

	protected override void SetSortSkillParameter(){
		sortSkillCategory = int.Parse (GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleSupporterSkill));
		sortSkillKind = int.Parse (GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleSupporterTab));
		sortIsHas = bool.Parse (GamePlayerPrefs.Get(GamePlayerPrefs.SortBattleSupporterOnlyHas));
	}
}
