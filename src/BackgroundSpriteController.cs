/*
 * Static access point that swaps the two background layers between a main sprite set and a fire
 * sprite set. The scene instance stores its GameObject in Awake. The layer renderers are found by
 * child name on first use and cached. Each Set call stores a three-element array of layer 0, layer
 * 1 and mask, with the textures set to repeat. Each ChangeTo call applies one array and quietly
 * does nothing if a renderer or the set is missing. OnDestroy resets all static state.
 */
using UnityEngine;

public class BackgroundSpriteController : MonoBehaviour
{
    static GameObject self = null;
    static Sprite[] mainSprites = null;
    static Sprite[] fireSprites = null;

    static SpriteRenderer background__ = null;
    static SpriteRenderer background
    {
        get
        {
            // The lookup is retried on every access while the cache is null, so a request made
            // before Awake succeeds later once self is set.
            if (background__ == null && self != null)
            {
                var spriteTransform = self.transform.Find("BackgroundLayer0");
                if (spriteTransform != null)
                {
                    background__ = spriteTransform.GetComponent<SpriteRenderer>();
                }
            }
            return background__;
        }
    }

    static SpriteRenderer frontend__ = null;
    static SpriteRenderer frontend
    {
        get
        {
            if (frontend__ == null && self != null)
            {
                var spriteTransform = self.transform.Find("BackgroundLayer1");
                if (spriteTransform != null)
                {
                    frontend__ = spriteTransform.GetComponent<SpriteRenderer>();
                }
            }
            return frontend__;
        }
    }

    public static void SetMainSprites(Sprite layer0, Sprite layer1, Sprite layer1_mask)
    {
        mainSprites = CreateSprites(layer0, layer1, layer1_mask);
    }

    public static void SetFireSprites(Sprite layer0, Sprite layer1, Sprite layer1_mask)
    {
        fireSprites = CreateSprites(layer0, layer1, layer1_mask);
    }

    public static void ChangeToMain()
    {
        ChangeSprites(mainSprites);
    }

    public static void ChangeToFire()
    {
        ChangeSprites(fireSprites);
    }

    static Sprite[] CreateSprites(Sprite layer0, Sprite layer1, Sprite layer1_mask)
    {
        Sprite[] sprites = new Sprite[] { layer0, layer1, layer1_mask };
        foreach (var sprite in sprites)
        {
            // Repeat wrapping lets the scrolling shader offset the texture past its edge without
            // clamping.
            sprite.texture.wrapMode = TextureWrapMode.Repeat;
        }

        return sprites;
    }

    static void ChangeSprites(Sprite[] sprites)
    {
        if (background == null) { return; }
        if (frontend == null) { return; }
        if (sprites == null) { return; }

        background.sprite = sprites[0];

        frontend.sprite = sprites[1];
        // The mask goes into the "_MaskTex" property of the front layer's material.
        // Renderer.material gives this renderer its own material instance.
        frontend.material.SetTexture("_MaskTex", sprites[2].texture);
    }

    /// <summary>
    /// Called from OnDestroy so the static fields keep no references to destroyed objects for the
    /// next scene.
    /// </summary>
    static void ClearReference()
    {
        self = null;

        mainSprites = null;
        fireSprites = null;

        background__ = null;
        frontend__ = null;
    }

    void Awake()
    {
        self = gameObject;
    }

    void OnDestroy()
    {
        ClearReference();
    }
}
