/*
 * For every atlas prefab listed in UIAtlasPathList, points the sprite material's main texture at a
 * dummy texture and unloads the previous texture unless it is missing or already the dummy.
 */
using UnityEngine;

public class AtlasCleaner {

    public static void ForceClean() {

        var atlas = Resources.Load<Texture2D>("Sprites/atlas_dummy");

        foreach (string path in UIAtlasPathList.pathList)
        {
            var atlasObject = Resources.Load<GameObject>(path);
            var uiatlas = atlasObject.GetComponent<UIAtlas>();
            var texture = uiatlas.spriteMaterial.GetTexture("_MainTex");
            uiatlas.spriteMaterial.SetTexture("_MainTex", atlas);
            uiatlas.MarkAsChanged();
            if (texture != null && texture != atlas)
            {
                Resources.UnloadAsset(texture);
            }
        }
    }
}
