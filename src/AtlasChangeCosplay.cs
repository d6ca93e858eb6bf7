/*
 * Points the UISprite on a given object at a cosplay image loaded from Resources. DrawCosplayId
 * looks up the master row by card id and passes it to Draw, which picks the atlas from the type
 * and atlas index and the sprite from the image index.
 */
using UnityEngine;
using System.Collections.Generic;

public class AtlasChangeCosplay : MonoBehaviour
{
	public enum TYPE {
		Enable = 0,
		Disable = 1,
		Icon = 2
	}

	public static void Draw (GameObject obj, CosplayBase cosplayBase, AtlasChangeCosplay.TYPE type = TYPE.Enable)
	{
		UISprite uiSprite = obj.GetComponent<UISprite>();
		uiSprite.atlas = Resources.Load<UIAtlas> (AtlasPath (type, cosplayBase.IndexAtlas ()));
		uiSprite.spriteName = SpritePath (type, cosplayBase.IndexImage ());
	}

	public static void DrawCosplayId(GameObject obj, int cosplayId, AtlasChangeCosplay.TYPE type = TYPE.Enable) {
		List<Dictionary<string, string>> master = GameData.masterData.GetList ("cosplay_base");
		// The id is compared as text with card_id, so a stored value such as 07 would not match 7.
		CosplayBase cosplayBase = (CosplayBase)master.Find (d => {
			return d["card_id"] == cosplayId.ToString ();
		});
		Draw (obj, cosplayBase, type);
	}

	/// <summary>
	/// Example: index 4 gives Cosplay_4 for Enable, Cosplay_4_Gr for Disable and Cosplay_4_Ico for
	/// Icon. Any other value uses the Enable path.
	/// </summary>
	static string AtlasPath(TYPE type, int index = 1) {
		switch(type) {
		case TYPE.Disable:
			return string.Format ("Atlas/Cosplay/Cosplay_{0}_Gr", index);
		case TYPE.Icon:
			return string.Format ("Atlas/Cosplay/Cosplay_{0}_Ico", index);
		case TYPE.Enable:
		default:
			return string.Format ("Atlas/Cosplay/Cosplay_{0}", index);
		}
	}

	/// <summary>
	/// The type is ignored, and 7 gives no_07.
	/// </summary>
	static string SpritePath(TYPE type, int index = 1) {
		return string.Format ("no_{0}", index.ToString ().PadLeft (2, '0'));
	}
}
