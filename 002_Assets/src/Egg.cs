/*
 * On Awake, this compares the stored profile name with a name held as bytes. On a match it makes a
 * named UI rect 1500 units taller and adds three centred Arial text labels under it. Every string
 * comes from a fixed slice of one byte array: offsets 0–10 for the name, 11–35 for the path given
 * to GameObject.Find, and 36–38, 39–42 and 43–52 for the three labels. Any exception is swallowed
 * and only marks the component as done.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Egg : MonoBehaviour
{
    /// <summary>
    /// The slices in Hatch depend on this exact layout. The array holds 53 bytes, and the last
    /// slice (43 + 10) ends exactly at its end.
    /// </summary>
    private byte[] dna = new byte[] { 83, 97, 109, 112, 108, 101, 85, 115, 101, 114, 49, 67, 114, 101, 100, 105, 116, 115, 83, 99, 114, 111, 108, 108, 114, 101, 99, 116, 47, 67, 111, 110, 116, 101, 110, 116, 46, 46, 46, 78, 111, 118, 97, 73, 32, 76, 111, 118, 101, 32, 89, 111, 117 };

    bool hatched;

    private void Awake()
    {
        if (!hatched)
        {
            try
            {
                Hatch();
            }
            catch (Exception)
            {
                // Hatch sets the flag before doing anything else, so a throw still leaves it true
                // and nothing is retried.
                hatched = true;
            }
        }
    }

    private void Hatch()
    {
        // Setting the flag first means an early return or an exception both count as finished.
        hatched = true;

        byte[] playerNameDna = new byte[11];
        System.Array.Copy(dna, 0, playerNameDna, 0, 11);
        // This is a byte-wise comparison, so the encoded name must match in exact UTF-8 bytes and
        // length. An unset preference reads as empty and can never equal the 11 bytes.
        if (!Encoding.UTF8.GetBytes(PPrefs.GetString("ProfileName", string.Empty)).SequenceEqual(playerNameDna))
        {
            return;
        }

        byte[] rectDna = new byte[25];
        System.Array.Copy(dna, 11, rectDna, 0, 25);

        GameObject rectGO = GameObject.Find(Encoding.UTF8.GetString(rectDna));

        // Only the height grows, to make room for labels placed far down at y = -3000, -3500 and
        // -4000.
        rectGO.GetComponent<RectTransform>().sizeDelta = rectGO.GetComponent<RectTransform>().sizeDelta + new Vector2(0, 1500f);

        byte[] headlineDNA = new byte[3];
        System.Array.Copy(dna, 36, headlineDNA, 0, 3);

        GameObject headlineGO = new GameObject();
        headlineGO.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 50);
        // The labels are 500 units apart vertically. The position is set while the object has no
        // parent, and SetParent with its default argument keeps that world position.
        headlineGO.GetComponent<RectTransform>().localPosition = new Vector2(970, -3000);
        headlineGO.AddComponent<Text>().font = Resources.GetBuiltinResource<Font>("Arial.ttf") as Font;
        headlineGO.GetComponent<Text>().text = Encoding.UTF8.GetString(headlineDNA);
        headlineGO.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        headlineGO.GetComponent<Text>().resizeTextForBestFit = true;
        headlineGO.transform.SetParent(rectGO.transform);

        byte[] messageDna = new byte[4];
        System.Array.Copy(dna, 39, messageDna, 0, 4);

        GameObject messageGO = new GameObject();
        messageGO.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 50);
        messageGO.GetComponent<RectTransform>().localPosition = new Vector2(970, -3500);
        messageGO.AddComponent<Text>().font = Resources.GetBuiltinResource<Font>("Arial.ttf") as Font;
        messageGO.GetComponent<Text>().text = Encoding.UTF8.GetString(messageDna);
        messageGO.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        messageGO.GetComponent<Text>().resizeTextForBestFit = true;
        messageGO.transform.SetParent(rectGO.transform);

        byte[] nameDna = new byte[10];
        System.Array.Copy(dna, 43, nameDna, 0, 10);

        GameObject nameGO = new GameObject();
        nameGO.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 50);
        nameGO.GetComponent<RectTransform>().localPosition = new Vector2(970, -4000);
        nameGO.AddComponent<Text>().font = Resources.GetBuiltinResource<Font>("Arial.ttf") as Font;
        nameGO.GetComponent<Text>().text = Encoding.UTF8.GetString(nameDna);
        nameGO.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        nameGO.GetComponent<Text>().resizeTextForBestFit = true;
        nameGO.transform.SetParent(rectGO.transform);
    }
}
