using UnityEngine;

/// <summary>
/// Sits on the draw screen (the localized one too) beside Gacha. GachaDialog.RefreshGacha calls
/// Refresh after draws and gold or medal purchases, so the screen redraws its prices, pack counts
/// and buttons from the new balance and draw data.
/// </summary>
public class GachaLocalize : MonoBehaviour
{
	public void Refresh()
	{
		Gacha gacha = GetComponent<Gacha>();
		if (gacha != null)
		{
			gacha.Refresh();
		}
	}
}
