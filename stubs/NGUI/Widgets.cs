// Stand-in for NGUI's widgets, atlases, panels and root: nothing is drawn; each keeps its state
// (text, sprite name, colour, size, depth, clipping) so that a run can be read.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center }
}

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	/// <summary>The nearest UIRect above; a blank parent (absent prefab content) stands in as a widget.</summary>
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
				foreach (UIRect r in t.GetComponents<UIRect>()) return r;
			return transform.parent != null ? transform.parent.GetComponent<UIWidget>() : null;
		}
	}
}

public class UIWidget : UIRect
{
	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mDepth, mWidth = 100, mHeight = 100;
	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }
	public bool autoResizeBoxCollider;

	public void SetDimensions(int w, int h)
	{
		width = w; height = h;
		if (autoResizeBoxCollider) ResizeCollider();
	}

	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		box.center = Vector3.zero;
		box.size = new Vector3(width, height, 0f);
	}
}

public class UILabel : UIWidget
{
	static readonly Regex markup = new Regex(@"\[(-|[0-9a-fA-F]{6}([0-9a-fA-F]{2})?|/?[bisuc]|/?su[bp]|/?url[^\]]*)\]");
	[SerializeField] string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize = 16;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;

	/// <summary>No font is loaded: a wide (non-ASCII) character is fontSize wide, any other half that.</summary>
	public Vector2 printedSize
	{
		get
		{
			string[] lines = markup.Replace(mText, "").Split('\n');
			float w = 0f;
			foreach (string line in lines)
			{
				float lw = 0f;
				foreach (char c in line) lw += c < 128 ? fontSize / 2f : fontSize;
				w = Mathf.Max(w, lw);
			}
			return new Vector2(w, lines.Length * fontSize);
		}
	}
}

public class UISprite : UIWidget
{
	UIAtlas mAtlas;	// not serialized: a blank sprite is not given a blank atlas child
	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName;

	/// <summary>A sprite with no atlas (absent prefab content) gets blank sprite data.</summary>
	public UISpriteData GetAtlasSprite()
	{
		return atlas != null ? atlas.GetSprite(spriteName) : new UISpriteData { name = spriteName };
	}
}

public class UI2DSprite : UIWidget
{
	[SerializeField] Sprite mSprite;
	public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
}

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;
	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UISpriteData
{
	public string name;
	public int x, y, width, height;
}

public class UIAtlas : MonoBehaviour
{
	Material mMaterial;
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	/// <summary>The atlas art is absent: a blank material with a blank texture stands in.</summary>
	public Material spriteMaterial
	{
		get
		{
			if (mMaterial == null) mMaterial = new Material { mainTexture = new Texture2D() };
			return mMaterial;
		}
	}

	public Texture texture { get { return spriteMaterial.mainTexture; } }

	/// <summary>A name the (absent) atlas art does not list gets a blank entry.</summary>
	public UISpriteData GetSprite(string name)
	{
		UISpriteData sprite = spriteList.Find(s => s.name == name);
		if (sprite == null) spriteList.Add(sprite = new UISpriteData { name = name });
		return sprite;
	}

	/// <summary>Nothing is drawn, so there are no widgets to refresh.</summary>
	public void MarkAsChanged() { }
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] Vector2 mClipOffset;
	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);

	/// <summary>How far a rectangle (min, max) must move to lie inside the clip region (NGUIMath.ConstrainRect).</summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = baseClipRegion;
		Vector2 minArea = new Vector2(cr.x + clipOffset.x - cr.z / 2f, cr.y + clipOffset.y - cr.w / 2f);
		Vector2 maxArea = new Vector2(minArea.x + cr.z, minArea.y + cr.w);
		float dx = (max.x - min.x) - cr.z, dy = (max.y - min.y) - cr.w;
		if (dx > 0f) { minArea.x -= dx; maxArea.x += dx; }
		if (dy > 0f) { minArea.y -= dy; maxArea.y += dy; }
		Vector2 offset = Vector2.zero;
		if (min.x < minArea.x) offset.x += minArea.x - min.x;
		if (max.x > maxArea.x) offset.x -= max.x - maxArea.x;
		if (min.y < minArea.y) offset.y += minArea.y - min.y;
		if (max.y > maxArea.y) offset.y -= max.y - maxArea.y;
		return offset;
	}
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize }
	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
}
