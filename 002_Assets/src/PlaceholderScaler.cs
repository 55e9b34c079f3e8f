/*
 * Grows or shrinks this RectTransform's sizeDelta, either at once or spread over time, and forces
 * the parent's layout to rebuild whenever the size actually changes. Start caches the starting
 * size. Every later change is made to that cached value and pushed out through
 * UpdateSizeAndLayout.
 */
using System.Collections.Generic;
using NordadexDigital.Common.Plugin.Utils;
using UnityEngine;
using UnityEngine.UI;

public class PlaceholderScaler : MonoBehaviour {
    
    Vector2 size;
    
    /// <summary>
    /// Each entry is (units per second, seconds left); Update consumes the entries each frame.
    /// </summary>
    List<Tuple<float, float>> widthPerSecond = new List<Tuple<float, float>>();
    List<Tuple<float, float>> heightPerSecond = new List<Tuple<float, float>>();

    void Start() {
        size = GetComponent<RectTransform>().sizeDelta;
    }
    
    void Update() {
        for (int i = 0; i < widthPerSecond.Count; i++) {
            var totalWidthPerSecond = widthPerSecond[i];
            // A step that outlasts the frame adds rate × frame time. The step that ends this frame
            // adds only rate × its remaining seconds and is removed. Example: AddWidthOverTime(30,
            // 2) gives a rate of 15, so a 0.5 s frame adds 7.5.
            if (Time.deltaTime < totalWidthPerSecond.Item2) {
                this.size.x += totalWidthPerSecond.Item1 * Time.deltaTime;
                totalWidthPerSecond.Item2 -= Time.deltaTime;
            } else {
                this.size.x += totalWidthPerSecond.Item1 * totalWidthPerSecond.Item2;
                widthPerSecond.RemoveAt(i);
                // i-- keeps the loop from skipping the entry that shifts into the removed slot.
                i--;
            }
        }
        for (int i = 0; i < heightPerSecond.Count; i++) {
            var totalHeightPerSecond = heightPerSecond[i];
            if (Time.deltaTime < totalHeightPerSecond.Item2) {
                this.size.y += totalHeightPerSecond.Item1 * Time.deltaTime;
                totalHeightPerSecond.Item2 -= Time.deltaTime;
            } else {
                this.size.y += totalHeightPerSecond.Item1 * totalHeightPerSecond.Item2;
                heightPerSecond.RemoveAt(i);
                i--;
            }
        }
        UpdateSizeAndLayout();
    }

    public void AddWidth(float width) {
        this.size.x += width;
        UpdateSizeAndLayout();
    }
    
    public void AddWidthOverTime(float width, float time) {
        widthPerSecond.Add(new Tuple<float, float>(width/time, time));
    }
    
    public void AddHeight(float height) {
        this.size.y += height;
        UpdateSizeAndLayout();
    }
    
    public void AddHeightOverTime(float height, float time) {
        heightPerSecond.Add(new Tuple<float, float>(height/time, time));
    }

    public void UpdateSizeAndLayout() {
        if (GetComponent<RectTransform>().sizeDelta != this.size) {
            GetComponent<RectTransform>().sizeDelta = this.size;
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
        }
    }
}
