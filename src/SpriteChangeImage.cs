/*
 * Cycles a UISprite through a list of sprite names, one every changeSpeed seconds of game time,
 * wrapping at the end. An empty list disables the component in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteChangeImage : MonoBehaviour {

	private int spriteCount;
	private int spriteIndex;

	private UISprite uiSprite;

	public List<string> listSpriteText = new List<string>();

	public int changeSpeed = 1;

	void Start () {
		spriteCount = listSpriteText.Count;
		uiSprite = gameObject.GetComponent<UISprite>();
		if (spriteCount == 0) {
			enabled = false;
			return;
		}
		uiSprite.spriteName = listSpriteText[spriteIndex];
	}

	void Update () {
		// Example: with changeSpeed 2, three names and Time.time 7.5, floor(3.75) = 3 and 3 % 3 =
		// 0, so the first name is shown.
		var index = Mathf.FloorToInt(Time.time / changeSpeed) % spriteCount;
		if (spriteIndex != index) {
			spriteIndex = index;
			uiSprite.spriteName = listSpriteText[spriteIndex];
		}
	}
}
