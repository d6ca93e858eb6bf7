using System;
using UnityEngine;

/// <summary>
/// Shows the prizes of each rank of the garapon that is on now. Closing it gives the lobby its
/// buttons back.
/// </summary>
public class GaraponPrizeList : DialogBase
{
	public Action<bool> SwitchTouchBtn;

	protected override void Start()
	{
		UIEventListener.Get(transform.FindChild("ButtonClose").gameObject).onClick = Close;

		// 開催中のガラポン
		var garapons = GameData.masterData.GetList("garapon_master");
		var record = garapons == null ? null : garapons.Find(d => ((GaraponMaster)d).isEnable());
		if (record == null) return;
		GaraponMaster garapon = record;
		string[] descs = { garapon.rank1_desc, garapon.rank2_desc, garapon.rank3_desc, garapon.rank4_desc };
		for (int i = 0; i < descs.Length; i++) {
			transform.FindChild(string.Format("Rank{0}/Label", i + 1)).GetComponent<UILabel>().text = descs[i];
		}
	}

	public override void Close(GameObject go)
	{
		AudioUtil.PlaySingleVoice("say_close");
		if (SwitchTouchBtn != null) SwitchTouchBtn(false);
		base.Close(go);
	}
}
