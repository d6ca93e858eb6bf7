/*
 * Builds a Unity Sprite for one icon cut out of an atlas prefab loaded from Resources. Create only
 * forwards to CreateAdultIcon, which loads the atlas by id and atlas index, finds the entry named
 * from the image index (3 becomes "no_03") and turns its rectangle into texture coordinates.
 */
using UnityEngine;


public class AdultItemIconFactory : MonoBehaviour {
	/// <summary>
	/// 生成
	/// </summary>
	/// <returns>The create.</returns>
	/// <param name="adult_id">Adult identifier.</param>
	public Sprite Create( int adult_id, int index_atlas, int index_image ) {
		return CreateAdultIcon( adult_id, index_atlas, index_image );
	}

	/// <summary>
	/// 成人キャラのアイコンを取得
	/// </summary>
	Sprite CreateAdultIcon( int adultID, int index_atlas, int index_image ) {

		// プレハブからアトラスを取得
		GameObject atlasPrefab = Resources.Load<GameObject>( string.Format( "Atlas/Adult/AdultAtlas_{0}_{1}_Ico", adultID, index_atlas ) );
		UIAtlas atlas = atlasPrefab.GetComponent<UIAtlas>();

		// テクスチャを取得
		Texture2D frametex = (Texture2D)atlas.texture;

		// テクスチャの高さを取得
		int old_frametex_height = frametex.height;

		// テクスチャ名で座標を取得
		UISpriteData sprite_data = atlas.GetSprite( string.Format( "no_{0:D2}", index_image ) );
		// The atlas data measures y from the top and Sprite.Create from the bottom, so y is
		// flipped: in a texture 256 high, y 16 and height 64 give 256-16-64 = 176.
		Rect rect = new Rect( sprite_data.x, ( old_frametex_height - sprite_data.y - sprite_data.height ), sprite_data.width, sprite_data.height );
		Vector2 v2 = Vector2.zero;

		// スプライトを作成
		Sprite slide = Sprite.Create( frametex, rect, v2, 30 );
		return slide;
	}
}
