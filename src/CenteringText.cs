using UnityEngine;

/// <summary>
/// Keeps a row of widgets (an icon and the labels beside it) centred: Refresh moves this object
/// along x so that the active widgets under it are centred on the parent's origin. Each widget counts
/// as centred on its position (NGUI's default pivot); labels count with their printed width, so call
/// Refresh after setting their text.
/// </summary>
public class CenteringText : MonoBehaviour
{
	public void Refresh()
	{
		float left = float.MaxValue;
		float right = float.MinValue;
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
		{
			// このオブジェクトから見た位置
			float x = 0f;
			for (Transform t = widget.transform; t != transform; t = t.parent)
			{
				x += t.localPosition.x;
			}
			UILabel label = widget as UILabel;
			float width = (label != null) ? label.printedSize.x : widget.width;
			// e.g. a 40-wide icon at 0 spans -20 to 20.
			x -= width / 2f;
			left = Mathf.Min(left, x);
			right = Mathf.Max(right, x + width);
		}
		// 表示中のウィジェットがなければそのまま
		if (left > right)
		{
			return;
		}
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(-(left + right) / 2f, pos.y, pos.z);
	}
}
