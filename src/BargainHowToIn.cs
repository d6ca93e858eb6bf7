/*
 * Draws one row of the bargain help list. BargainHowTo sets the fields before calling Draw. Rows
 * alternate background by indexNo, and a row shows the check icon and a localized done text once
 * the daily cap or the item's own daily limit is reached.
 */
using UnityEngine;

public class BargainHowToIn : MonoBehaviour
{
	public BargainPoint bargainPoint;
	
	public int bargainPointCount;
	
	public int indexNo = 1;
	
	public bool isIconCheck;
	
	public void Draw()
	{
		var spBg = transform.FindChild("BG").gameObject;
		var sprite = spBg.GetComponent<UISprite>();
		
		// indexNo starts at 1, so row 1 gets list_bg_wh and row 2 gets list_bg_ye.
		if (indexNo % 2 == 0)
		{
			sprite.spriteName = "list_bg_ye";
		}
		else
		{
			sprite.spriteName = "list_bg_wh";
		}
		
		var pointText = bargainPoint.PointText();
		if (isIconCheck)
		{
			spBg.transform.FindChild("IconCheck").gameObject.SetActive(true);
			pointText = L10n.Get("本日済");
		}
		else
		{
			// A daily_limit of 0 never marks the row. For example, with a limit of 3, a count of 3
			// or more marks it and a count of 2 does not.
			if (bargainPointCount > 0 &&
				bargainPoint.daily_limit > 0 &&
				bargainPointCount >= bargainPoint.daily_limit)
			{
				spBg.transform.FindChild("IconCheck").gameObject.SetActive(true);
				pointText = L10n.Get("本日済");
			}
		}
		
		var nameText = spBg.transform.FindChild("Label1").GetComponent<UILabel>();
		var pointLabel = spBg.transform.FindChild("Label2").GetComponent<UILabel>();
		nameText.text = bargainPoint.title;
		pointLabel.text = pointText;
	}
}
