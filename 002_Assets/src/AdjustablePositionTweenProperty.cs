/*
 * Position tween property whose end value can change after creation; the setter stores it in ang
 * and calls prepareForUse again.
 */
using UnityEngine;

public class AdjustablePositionTweenProperty : PositionTweenProperty
{
	public AdjustablePositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false) : base(endValue, isRelative, useLocalPosition) {}

	public Vector3 EndValue
	{
		get { return ang; }
		set { ang = value; prepareForUse(); }
	}
}
