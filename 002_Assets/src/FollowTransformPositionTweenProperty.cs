/*
 * A tween property that moves the target Transform toward another Transform's position plus an
 * offset. The goal is re-read on every tick, so the end point follows a goal that keeps moving.
 * The start is captured once at init from the target, in world or local space to match the goal.
 */
using UnityEngine;

public class FollowTransformPositionTweenProperty : AbstractVector3TweenProperty
{
	private Transform _goal;
	private Vector3 _offsetEndValue;
	private Vector3 _originalStartValue;
	protected bool _useLocalPosition;

	public FollowTransformPositionTweenProperty(Transform goal, Vector3 offsetEndValue,	bool isRelative = false, bool useLocalPosition = false)
			: base(goal.position, isRelative)
	{
		_goal = goal;
		_offsetEndValue = offsetEndValue;
		_useLocalPosition = useLocalPosition;
	}

	public bool useLocalPosition
	{
		get { return this._useLocalPosition; }
	}

	public override void init(GoTween owner)
	{
		base.init(owner);
		_target = _ownerTween.target as Transform;
		_originalStartValue = this._useLocalPosition ? this._target.localPosition : this._target.position;
	}

	public override void prepareForUse()
	{
		_target = _ownerTween.target as Transform;

		// The goal and offset are read in the same space (local or world) as the target.
		_originalEndValue = (this._useLocalPosition ? this._goal.localPosition : this._goal.position) + _offsetEndValue;

		_startValue = _originalStartValue;
		_endValue = _originalEndValue;
		if (_ownerTween.isFrom)
		{
			// A from-tween swaps the two ends. In relative mode the from-start is the captured
			// start plus the end value.
			if (this._isRelative) _startValue = _originalStartValue + _endValue;
			else _startValue = _endValue;
			_endValue = _originalStartValue;
		}

		base.prepareForUse();
	}

	public override void tick(float totalElapsedTime)
	{
		// Recomputing the end every tick is what makes the tween follow the goal. This class never
		// assigns _diffValue, which the lerp below reads.
		prepareForUse();

		float tweenNormalizedTime = _easeFunction(totalElapsedTime, 0, 1f, _ownerTween.duration);
		Vector3 value = GoTweenUtils.unclampedVector3Lerp(_startValue, _diffValue, tweenNormalizedTime);
		if (this._useLocalPosition) _target.localPosition = value;
		else _target.position = value;
	}
}
