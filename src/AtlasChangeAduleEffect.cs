/*
 * Points the UISprite on a given object at an adult-effect icon loaded from Resources.
 * DrawAdultEffect finds the master row matching both ids and passes it to Draw. Draw builds the
 * atlas path from the type, adult id and atlas index, and the sprite name from the image index.
 */
using UnityEngine;
using System.Collections.Generic;

public class AtlasChangeAduleEffect : MonoBehaviour {
	public enum TYPE {
		Enable = 0,
		Disable = 1
	}

	public static void Draw(GameObject obj, AdultEffect adult_effect, AtlasChangeAduleEffect.TYPE type = TYPE.Enable){
		UISprite uiSprite = obj.GetComponent<UISprite>();
		uiSprite.atlas = Resources.Load<UIAtlas> (AtlasPath (type, adult_effect.AdultId(), adult_effect.IndexAtlas ()));
		uiSprite.spriteName = SpritePath (type, adult_effect.IndexImage ());
	}

	public static void DrawAdultEffect(GameObject obj, int adultId, int itemId, AtlasChangeAduleEffect.TYPE type = TYPE.Enable) {
		List<Dictionary<string, string>> master = GameData.masterData.GetList ("adult_effect");
		// List.Find returns null when no row matches both ids, and int.Parse throws if a field is
		// not numeric.
		AdultEffect adult_effect = (AdultEffect)master.Find (d => {
			return int.Parse(d["adult_id"]) == adultId && int.Parse(d["item_id"]) == itemId;
		});
		Draw (obj, adult_effect, type);
	}

	/// <summary>
	/// Example: Disable with adult id 3 and index 2 gives Atlas/Adult/AdultAtlas_3_2_Ico_Gr, and
	/// any other type drops the _Gr suffix.
	/// </summary>
	static string AtlasPath(TYPE type, int adult_id, int index = 1) {
		switch(type) {
		case TYPE.Disable:
			return string.Format ("Atlas/Adult/AdultAtlas_{0}_{1}_Ico_Gr", adult_id, index);
		case TYPE.Enable:
		default:
			return string.Format ("Atlas/Adult/AdultAtlas_{0}_{1}_Ico", adult_id, index);
		}
	}

	/// <summary>
	/// The type is ignored. The index is padded to two digits, so 5 gives no_05 while 123 stays
	/// no_123.
	/// </summary>
	static string SpritePath(TYPE type, int index = 1) {
		return string.Format ("no_{0}", index.ToString ().PadLeft (2, '0'));
	}
}
