/*
 * When a drag on this object's scroll view ends with the content needing a downward pull back into
 * the panel, it raises the static scrollEnd flag, which UserRegistController polls and resets.
 */
using UnityEngine;

public class ScrollViewController : MonoBehaviour {
	public static	bool scrollEnd;
	UIPanel			uiPanel;
	UIScrollView	uIScrollView;

	// Use this for initialization
	void Awake () {
		uiPanel 		= GetComponent<UIPanel>();
		uIScrollView	= GetComponent<UIScrollView>();

		uIScrollView.onDragFinished	= new UIScrollView.OnDragFinished(OnScrollEnd);
	}

	/*--------------------------
	 然るべきスクロールが終わった
	--------------------------*/
	public void OnScrollEnd() {
		var bounds		= uIScrollView.bounds;
		var constrain 	= uiPanel.CalculateConstrainOffset(bounds.min, bounds.max);
		if( constrain.y < -0.1f && constrain.magnitude > 0.1f) {
			scrollEnd = true;
		}
	}
}
