/*
 * Hides this object's Image in any frame where its color exactly equals Color, and shows it
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisableImageWithColor : MonoBehaviour
{
    public Color Color;

    void Update()
    {
        GetComponent<Image>().enabled = !(GetComponent<Image>() != null && GetComponent<Image>().color == Color);
    }
}
