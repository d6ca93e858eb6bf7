/*
 * Adds a press-and-shrink effect and colour settings to a UI button. Start attaches an event
 * trigger and a TweenScale to the same object. It also reads the sprite size to build a
 * half-extent hit box and writes the chosen colours into the UIButton. onPress shrinks the object
 * from `from` to `to`. While the press lasts, Update maps the mouse into the object's local space;
 * once the pointer leaves the box, Update restores the scale and sets isPressHoverOut, so the
 * later onRelease does not restore it a second time.
 */
using UnityEngine;

public class ButtonPressController : MonoBehaviour {
	
	public Vector3 from = new Vector3(1, 1, 1);
	public Vector3 to = new Vector3(0.95f, 0.95f, 0.95f);
	public float fromDuration = 0.2f;
	public float toDuration = 0.2f;
	
	// UIButtonの持っている色を使う場合
	public bool colorChange = true;
	public Color hover = new Color( 1f, 1f, 1f, 1f );
	public Color pressed = new Color( 0.5f, 0.5f, 0.5f, 1f );
	public Color disabledColor = new Color( 0.25f, 0.25f, 0.25f, 1f );
	
	private TweenScale ts;
	private bool isPress = false;
	private bool isPressHoverOut = false;
	/// <summary>
	/// Half the sprite width scaled by to.x, used as the horizontal bound of the hit box; for
	/// example, a 200-wide sprite with to.x 0.95 gives 95.
	/// </summary>
	private float w = 0;	// 幅
	private float h = 0;	// 高さ
	
	void Start () {
		
		UIEventTrigger uiTrigger = this.gameObject.AddComponent<UIEventTrigger>();
		
		if( uiTrigger ) {
			EventDelegate.Add(uiTrigger.onPress, onPress);
			EventDelegate.Add(uiTrigger.onRelease, onRelease);
		}
		
		ts = this.gameObject.AddComponent<TweenScale>();
		
		UIButton button = this.GetComponent<UIButton>();
		GameObject tweenTarget = button.tweenTarget;
		
		UISprite sprite = null;
		if( tweenTarget != null ) {
			sprite = tweenTarget.GetComponent<UISprite>();
		} else {
			sprite = this.GetComponent<UISprite>();
		}
		// Without a sprite there is no size for the hit box, so the component disables itself and
		// Update stops running; the button colours are left untouched.
		if( sprite == null ) {
			this.enabled = false;
			return;
		}
		
		w = sprite.width * to.x / 2;
		h = sprite.height * to.y / 2;
		
		// With colorChange off, all three states are set to white instead of the inspector
		// colours.
		if( colorChange == false ) {
			button.hover    = new Color( 1f, 1f, 1f, 1f );
			button.pressed  = new Color( 1f, 1f, 1f, 1f );
			button.disabledColor = new Color( 1f, 1f, 1f, 1f );
		} else {
			button.hover    = hover;
			button.pressed  = pressed;
			button.disabledColor = disabledColor;
		}
	}

	void Update () {
	
		// 押下中にボタンから外れたかどうかを判定
		if( isPress ) {
			Vector3 mpos;
			mpos = Input.mousePosition;
			// A z of 1 gives the screen point a depth in front of the UI camera so
			// ScreenToWorldPoint has a plane to project onto.
			mpos.z = 1.0f;
			
			Vector3 uipos = UICamera.currentCamera.ScreenToWorldPoint( mpos );
			uipos = transform.InverseTransformPoint( uipos );
			
			// The box is centred on the object's pivot in local space; with w at 95, a local x of
			// 100 counts as leaving on the right.
			if( ( w < uipos.x )		// 右
			  ||( -1.0f * w > uipos.x )		// 左
			  ||( h < uipos.y )		// 上
			  ||( -1.0f * h > uipos.y ) ) {	// 下
				isPress = false;
				isPressHoverOut = true;
				setScale( to, from, toDuration );
			}
		}
	}
	
	public void onPress() {
		isPress = true;
		setScale( from, to, fromDuration );
	}
	
	public void onRelease() {
		// When the pointer already left during the press, Update has restored the scale, so
		// release only clears the flag for the next press.
		if( isPressHoverOut == false ) {
			isPress = false;
			setScale( to, from, toDuration );
		} else {
			isPressHoverOut = false;
		}
	}
	
	private void setScale( Vector3 f, Vector3 t, float d ) {
	
		ts.from = f;
		ts.to = t;
		// Resetting the current value to `from` makes each new tween start at its beginning rather
		// than mid-animation.
		ts.value = ts.from;
		ts.duration = d;
		ts.delay = 0;
		ts.style = UITweener.Style.Once;
		// Set replaces any earlier finish callback, so only one disable handler is attached
		// however often setScale runs.
		EventDelegate.Set(ts.onFinished, delegate() {ts.enabled = false;});
		ts.enabled = true;
		TweenScale.Begin(this.gameObject, ts.duration, ts.to);
	}
}
