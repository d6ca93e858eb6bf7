// Stand-in for NGUI's event system and input widgets. There is no touch screen: the Player's tap calls
// UICamera.Tap(go), which sends what NGUI sends to a touched object: OnPress(true), OnPress(false),
// OnClick. UIEventListener, UIEventTrigger, UIButton and UIToggle act on those messages as in NGUI.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>The camera of the current touch: the nearest camera above the touched object, else the main one.</summary>
	public static Camera currentCamera;

	/// <summary>Taps an object; false when it is not active (NGUI would not hit it).</summary>
	public static bool Tap(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		currentCamera = Camera.main;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			Camera[] cams = t.GetComponents<Camera>();
			if (cams.Length > 0) { currentCamera = cams[0]; break; }
		}
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		if (go == null) return true;
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		if (go == null || !go.activeInHierarchy) return true;
		go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	[System.NonSerialized] public VoidDelegate onClick;

	void OnClick() { if (onClick != null) onClick(gameObject); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	void OnPress(bool pressed) { if (enabled) EventDelegate.Execute(pressed ? onPress : onRelease); }
}

public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	GameObject mTweenTarget;	// not serialized: a blank button is not given a blank target child
	/// <summary>The object whose sprite shows the state; the button's own object unless set.</summary>
	public GameObject tweenTarget
	{
		get { if (mTweenTarget == null) mTweenTarget = gameObject; return mTweenTarget; }
		set { mTweenTarget = value; }
	}
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.gray;
	[SerializeField] string mNormalSprite;
	public string hoverSprite, pressedSprite, disabledSprite;

	/// <summary>The sprite shown while enabled; setting it shows it at once on an enabled button.</summary>
	public string normalSprite
	{
		get { return mNormalSprite; }
		set { mNormalSprite = value; if (isEnabled) SetSprite(value); }
	}

	public bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; SetSprite(value ? mNormalSprite : disabledSprite); }
	}

	void SetSprite(string sprite)
	{
		UISprite target = tweenTarget.GetComponent<UISprite>();
		if (target != null && !string.IsNullOrEmpty(sprite)) target.spriteName = sprite;
	}

	void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

public class UIToggle : MonoBehaviour
{
	[SerializeField] bool mValue;
	public bool value { get { return mValue; } set { mValue = value; } }

	void OnClick() { if (enabled) value = !value; }
}

public class UIInput : MonoBehaviour
{
	[SerializeField] string mValue = "";
	public string value { get { return mValue; } set { mValue = value ?? ""; } }
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	[SerializeField] string mValue;
	public string value { get { return mValue; } set { mValue = value; } }
}

public class UISlider : MonoBehaviour
{
	[SerializeField] float mValue = 1f;
	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}
