/*
 * Filters UI raycasts so a hit on the Image counts only where the sprite's pixel under the pointer
 * has alpha above zero. The screen point is turned into the rect's local space, shifted so the
 * origin is the bottom-left corner, then mapped to a texel inside the sprite's texture rect.
 * Sliced images use nine-slice mapping, and every other image type uses a plain proportional
 * stretch. Start must run before the first raycast, because it caches the Image that the check
 * reads.
 */
using UnityEngine;
using UnityEngine.UI;
 
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
    private Image _image;
    private Sprite _sprite;
 
    private void Start()
    {
        _image = GetComponent<Image>();
    }
 
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // The sprite is read on every call, so swapping the Image's sprite at runtime takes effect
        // on the next raycast.
        _sprite = _image.sprite;
        var rectTransform = (RectTransform)transform;
 
        Vector2 local;
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, sp, eventCamera, out local);
        // The local point is measured from the pivot, so adding pivot times size moves the origin
        // to the bottom-left corner; with width 200 and pivot 0.5, local x -100 becomes 0.
        var scaledLocal = new Vector2(local.x + rectTransform.pivot.x * rectTransform.rect.width,
            local.y + rectTransform.pivot.y * rectTransform.rect.height);
 
        var r = _sprite.textureRect;
        var maskRect = rectTransform.rect;
 
        var posX = 0;
        var posY = 0;
 
        switch (_image.type)
        {
            // Border values are compared with rect-space positions directly. Left and bottom
            // borders map one to one from the texture rect's start, right and top borders count
            // back from its end, and the middle stretches proportionally.
            case Image.Type.Sliced:
                var border = _sprite.border;
 
                if (scaledLocal.x < border.x)
                {
                    posX = Mathf.FloorToInt(r.x + scaledLocal.x);
                }
                else if (scaledLocal.x > maskRect.width - border.z)
                {
                    posX = Mathf.FloorToInt(r.x + r.width - (maskRect.width - scaledLocal.x));
                }
                else
                {
                    // Example: rect width 300, borders 20 and 20, texture width 100; x 160 maps to
                    // 20 + 140/260*60, about 52.3, so texel r.x + 52.
                    posX = Mathf.FloorToInt(r.x + border.x + (scaledLocal.x - border.x) /
                                            (maskRect.width - border.x - border.z) * (r.width - border.x - border.z));
                }
 
                if (scaledLocal.y < border.y)
                {
                    posY = Mathf.FloorToInt(r.y + scaledLocal.y);
                }
                else if (scaledLocal.y > maskRect.height - border.w)
                {
                    posY = Mathf.FloorToInt(r.y + r.height - (maskRect.height - scaledLocal.y));
                }
                else
                {
                    posY = Mathf.FloorToInt(r.y + border.y + (scaledLocal.y - border.y) /
                                            (maskRect.height - border.y - border.w) * (r.height - border.y - border.w));
                }
                break;
 
            default:
                // Example: rect width 200 and texture width 64, so scaled x 50 maps to 64*50/200 =
                // 16 past r.x.
                posX = Mathf.FloorToInt(r.x + r.width * scaledLocal.x / maskRect.width);
                posY = Mathf.FloorToInt(r.y + r.height * scaledLocal.y / maskRect.height);
                break;
        }
 
        try
        {
            // GetPixel throws a UnityException when the texture is not readable. The catch removes
            // this component, so later raycasts are no longer checked by it, and this one reports
            // a miss.
            var color = _sprite.texture.GetPixel(posX, posY);
            return color.a > 0;
        }
        catch (UnityException e)
        {
            Debug.LogError(
                "Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            Destroy(this);
            return false;
        }
    }
}
