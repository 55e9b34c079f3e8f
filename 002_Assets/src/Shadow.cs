/*
 * Draws this object's Image texture with immediate-mode GUI at its local position, offset by half
 * of a fixed 380 by 340 area; it needs an OnGUI pass.
 */
using System.Runtime;
using UnityEngine;
using UnityEngine.UI;

public class Shadow : MonoBehaviour
{
    public void Draw()
    {
        var CanvasDimensions = new Vector2(380f, 340f);
        Rect parent = this.gameObject.GetComponent<RectTransform>().rect;
        Vector2 pos = this.gameObject.transform.localPosition;
        Texture tex = this.gameObject.GetComponent<Image>().mainTexture;
        
        GUI.DrawTexture(
            new Rect(pos.x + parent.x + CanvasDimensions.x / 2f, pos.y + parent.y + CanvasDimensions.y / 2f, parent.width, parent.height),
            tex
        ); 
    }
}
