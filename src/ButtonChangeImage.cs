using UnityEngine;
using System.Collections.Generic;

public class ButtonChangeImage : MonoBehaviour {

	private int spriteCount;
	private int spriteIndex;
	private UIButton uiButton;
	private UISprite uiSprite;

	public List<string> listSpriteText = new List<string>();

	public int changeSpeed = 1;
	
	void Awake () {
		enabled = false; // very important because we don't want it to run when not in use
	}

	void Start () {
		uiButton = gameObject.GetComponent<UIButton>();
		uiSprite = uiButton.tweenTarget.GetComponent<UISprite>();

		IsCheckStart ();
	}

	void Update () {
		var index = Mathf.FloorToInt(Time.time / changeSpeed) % spriteCount;
		if (spriteIndex != index) {
			spriteIndex = index;
			SetSprite(spriteIndex);
		}
	}

	void SetSprite(int index) {
		string setName = listSpriteText[index];

		uiButton.normalSprite = setName;
		uiSprite.spriteName = setName;
	}

	void IsCheckStart() {
		spriteCount = listSpriteText.Count;
		if (spriteCount > 0) {
			enabled = true; // if the component is disabled, enable it
		} else {
			enabled = false;
		}
	}

	// 再開
	public void ReStart () {
		IsCheckStart ();
    }

}
