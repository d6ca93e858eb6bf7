/*
 * Shows how many prize draws remain, using the count ShowGaraponMore stored in RefCache; its
 * button starts the draw animation and closes the dialog.
 */
using UnityEngine;

public class GaraponMore : MonoBehaviour
{
		private void Awake()
		{
			var countResult = RefCache.Get<string>("GaraponMore.count.ToString");
			if (string.IsNullOrEmpty(countResult)) {
				return;
			}

			var label = transform.FindChild("BG/Label").GetComponent<UILabel>();
			label.text = L10n.Format("まだひいてないガラポンが {0} 回分あるゾ", countResult);
		}
		
		public void OnClickButton()
		{
			GaraponController garaponController = GameObject.Find("GaraponController").GetComponent<GaraponController>();

			garaponController.StartGaraponAnimation();
			
			Destroy (gameObject);
		}
}
