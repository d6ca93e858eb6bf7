/*
 * Shows a mission character sprite on an object's UISprite, choosing the atlas from the character
 * id and the sprite by cleared state.
 */
using UnityEngine;

public class AtlasChangeMissionChara : MonoBehaviour
{
	public enum TYPE {
		Normal = 0,
		Cleared = 1
	}

	public static void Draw (GameObject obj, int characterId, AtlasChangeMissionChara.TYPE type = TYPE.Normal)
	{
		UISprite uiSprite = obj.GetComponent<UISprite>();
		uiSprite.atlas = Resources.Load<UIAtlas> (AtlasPath (characterId));
		uiSprite.spriteName = SpritePath (type, characterId);
	}

	static string AtlasPath(int characterId) {
		// Ten hundreds of ids share an atlas. Ids 0 to 1099 give 1 and 1100 to 2099 give 2; for
		// example, 1505 gives 15 - 1 = 14, then 14 / 10 = 1, so the index is 2.
		var index = (characterId / 100 - 1) / 10 + 1;
		return string.Format ("Atlas/MissionChara/Mission_Chr{0}" , index);
	}

	static string SpritePath(TYPE type, int characterId) {
		switch (type) {
		case TYPE.Cleared:
			return string.Format ("mission_chr{0}_02", characterId);
		case TYPE.Normal:
		default:
			return string.Format ("mission_chr{0}_01", characterId);
		}
	}
}
