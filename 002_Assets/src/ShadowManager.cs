/*
 * On each GUI pass, targets the RawImage's RenderTexture and draws every Shadow under the parent
 * in black, then restores white GUI colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShadowManager : MonoBehaviour
{
	void OnGUI()
	{
	    var screenShadow = ((RenderTexture) this.gameObject.GetComponent<RawImage>().mainTexture);
	    var shadows = this.gameObject.transform.parent.GetComponentsInChildren<Shadow>();
		GUI.color = Color.black;
		Graphics.SetRenderTarget(screenShadow);
        foreach (var shadow in shadows)
        {
	        shadow.Draw();
        }

        GUI.color = Color.white;
	}
}
