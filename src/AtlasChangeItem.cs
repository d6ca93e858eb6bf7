/*
 * Sets a UISprite to the shared item atlas and uses the item type's icon name; the type argument
 * is unused.
 */
using UnityEngine;

public class AtlasChangeItem : MonoBehaviour
{
	public enum TYPE {
		Enable = 0,
		Disable = 1,
		Icon = 2
	}

	public static void Draw (GameObject obj, ItemType itemType, AtlasChangeItem.TYPE type = TYPE.Enable) {
		UISprite uiSprite = obj.GetComponent<UISprite>();
		uiSprite.atlas = Resources.Load<UIAtlas> ("Atlas/Item/Item");
		uiSprite.spriteName = itemType.ico_name ();
	}
}
