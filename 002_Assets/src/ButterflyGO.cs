/*
 * Colors a butterfly by giving both wings the sprites that the shared SpriteHolder returns for one
 * index.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButterflyGO : MonoBehaviour
{
    public Image WingLeft;
    public Image WingRight;

    public void SetColor(int index)
    {
        WingLeft.sprite = zfMonoBehaviourSingleton<SpriteHolder>.Instance.GetButterflyWingLeft(index);
        WingRight.sprite = zfMonoBehaviourSingleton<SpriteHolder>.Instance.GetButterflyWingRight(index);
    }
}
