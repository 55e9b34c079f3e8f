/*
 * Copies this object's RectTransform layout onto each RectTransform in MirroredTransforms whenever
 * it moves or is resized. It also switches the mirrors' GameObjects on and off together with this
 * component.
 */
using System.Collections.Generic;
using UnityEngine;

public class MirrorRectTransform : MonoBehaviour {
    public List<RectTransform> MirroredTransforms = new List<RectTransform>();

    void Update() {
        // hasChanged is reset after reading, so the copy runs once per change instead of every
        // frame.
        if (transform.hasChanged) {
            transform.hasChanged = false;
            UpdateMirroredTransforms();
        }
    }

    void OnRectTransformDimensionsChange() {
        UpdateMirroredTransforms();
    }

    void OnEnable() {
        foreach (RectTransform rectTransform in MirroredTransforms) {
            rectTransform.gameObject.SetActive(true);
        }
    }
    
    void OnDisable() {
        foreach (RectTransform rectTransform in MirroredTransforms) {
            rectTransform.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Several of these properties overlap (position, anchored position, offsets, size), so later
    /// lines overwrite what earlier ones set, and the order of the lines decides which value each
    /// target ends with.
    /// </summary>
    void UpdateMirroredTransforms() {
        foreach (RectTransform rectTransform in MirroredTransforms) {
            RectTransform t = GetComponent<RectTransform>();
            
            rectTransform.localEulerAngles = t.localEulerAngles;
            rectTransform.localPosition = t.localPosition;
            rectTransform.localRotation = t.localRotation;
            rectTransform.localScale = t.localScale;

            rectTransform.anchoredPosition = t.anchoredPosition;
            rectTransform.anchoredPosition3D = t.anchoredPosition3D;
            rectTransform.anchorMax = t.anchorMax;
            rectTransform.anchorMin = t.anchorMin;
            rectTransform.offsetMax = t.offsetMax;
            rectTransform.offsetMin = t.offsetMin;
            rectTransform.pivot = t.pivot;
            rectTransform.sizeDelta = t.sizeDelta;
        }
    }
}
