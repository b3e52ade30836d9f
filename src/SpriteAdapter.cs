/*
 * On Awake, including in the editor, replaces an Image's sprite whose name ends in ".9" with a new
 * sprite cropped by one pixel on every side, its borders reduced to match and its pivot carried
 * over.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(RectTransform))]
public class SpriteAdapter : MonoBehaviour {

    // Use this for initialization
    void Awake () {
        Image image = GetComponent<Image>();
        if (image == null) {
            return;
        }
        Sprite sprite = image.sprite;
        if (sprite == null) {
            return;
        }

        Boolean extruded = sprite.name.EndsWith(".9");
        if (!extruded) {
            return;
        }

        RemoveSpriteEdge(image, sprite, "SpriteAdapter.Awake: RemoveSpriteEdge: ");
    }

    public static Sprite RemoveSpriteEdge(Image image, Sprite sprite, string debugInfo) {

        Rect rect = sprite.rect;

        // Only sprites whose rect starts at x 0 are cropped; any other is returned unchanged.
        if (rect.xMin != 0) {
            return sprite;
        }

        int regionK = 1;
        // A 34×34 rect at (0, 0) becomes 32×32 at (1, 1).
        rect.Set(rect.x + regionK, rect.y + regionK, rect.width - regionK * 2, rect.height - regionK * 2);

        string extrudedRegionName = sprite.name + "_extruded";

        Vector4 border = sprite.border;
        // left, bottom, right, top
        border.Set(border.x - regionK, border.y - regionK, border.z - regionK, border.w - regionK);
        // Sprite.pivot is in pixels; Create takes it as a fraction of the rect.
        sprite = Sprite.Create(sprite.texture, rect, new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height), sprite.pixelsPerUnit, 0, SpriteMeshType.FullRect, border);

        sprite.name = extrudedRegionName;
        image.sprite = sprite;
        return sprite;
    }
}
