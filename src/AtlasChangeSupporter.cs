/*
 * Points the UISprite on a given object at a supporter image loaded from Resources.
 * DrawSupporterId finds the master row by character id and passes it to Draw, which takes the
 * atlas from the type and atlas index and the sprite from the image index.
 */
using UnityEngine;
using System.Collections.Generic;

public class AtlasChangeSupporter : MonoBehaviour {
	public enum TYPE {
		Enable = 0,
		Icon = 1
	}

	public static void Draw(GameObject obj, SupporterBase supporterBase, AtlasChangeSupporter.TYPE type = TYPE.Enable) {
		UISprite uiSprite = obj.GetComponent<UISprite>();
		uiSprite.atlas = Resources.Load<UIAtlas> (AtlasPath (type, supporterBase.IndexAtlas ()));
		uiSprite.spriteName = SpritePath (type, supporterBase.IndexImage ());
	}

	public static void DrawSupporterId(GameObject obj, int supporterId, AtlasChangeSupporter.TYPE type = TYPE.Enable) {
		List<Dictionary<string, string>> master = GameData.masterData.GetList ("supporter_base");
		SupporterBase supporterBase = (SupporterBase)master.Find (d => {
			// This is a text comparison against the id's decimal string, and Find gives null if no
			// row matches.
			return d["character_id"] == supporterId.ToString ();
		});
		Draw (obj, supporterBase, type);
	}

	/// <summary>
	/// Example: index 3 gives Supporter_3_Ico for Icon and Supporter_3 for Enable or any other
	/// value.
	/// </summary>
	static string AtlasPath(TYPE type, int index = 1) {
		switch(type) {
		case TYPE.Icon:
			return string.Format ("Atlas/Supporter/Supporter_{0}_Ico", index);
		case TYPE.Enable:
		default:
			return string.Format ("Atlas/Supporter/Supporter_{0}", index);
		}
	}

	/// <summary>
	/// The type is ignored. The index is padded to two digits, so 9 gives no_09.
	/// </summary>
	static string SpritePath(TYPE type, int index = 1) {
		return string.Format ("no_{0}", index.ToString ().PadLeft (2, '0'));
	}
}
