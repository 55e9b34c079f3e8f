/*
 * Resizes this UI object to enclose the world-space corners of its children, plus padding on each
 * side. Add reparents a transform, resizes, then centres it.
 */
using UnityEngine;

public class AutoFitContainer : MonoBehaviour
{
	public float padding;

	public void Add(Transform trans)
	{
		trans.SetParent(transform);

		UpdateSize();

		trans.GetComponent<RectTransform>().pivot = new Vector2(.5f, .5f);
		trans.localPosition = Vector3.zero;
	}

	public void UpdateSize()
	{
		var minx = float.MaxValue;
		var maxx = float.MinValue;
		var miny = float.MaxValue;
		var maxy = float.MinValue;

		var corners = new Vector3[4];

		// GetComponentInChildren finds this object's own RectTransform first, so the loop runs
		// over its direct children.
		foreach (RectTransform trans in GetComponentInChildren<RectTransform>())
		{
			trans.GetWorldCorners(corners);

			foreach (var v in corners)
			{
				minx = Mathf.Min(minx, v.x);
				maxx = Mathf.Max(maxx, v.x);
				miny = Mathf.Min(miny, v.y);
				maxy = Mathf.Max(maxy, v.y);
			}
		}

		// Children spanning x 0 to 100 and y 0 to 40 with padding 5 give a size of 110 by 50.
		GetComponent<RectTransform>().sizeDelta = new Vector2(maxx - minx + padding * 2, maxy - miny + padding * 2);
	}
}
