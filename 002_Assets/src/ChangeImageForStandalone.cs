using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PcSprite is not used by the shown code.
/// </summary>
public class ChangeImageForStandalone : MonoBehaviour
{
    public Sprite PcSprite;
    // Use this for initialization
	void Start ()
	{
	}
}
