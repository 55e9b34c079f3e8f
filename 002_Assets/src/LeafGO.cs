/*
 * A decorative leaf that switches between on-board and off-board on a random timer driven by
 * UpdateTime, playing the matching animator state. Entering and disabling also pick a new random
 * rotation, scale, sprite and position.
 */
using UnityEngine;

public class LeafGO : MonoBehaviour
{
	public Animator Animator;
	public SpriteRandomizer SpriteRandomizer;

	private float sleepTime;
	private bool onBoard;

    public void Awake()
    {
        ResetTransform();
        ResetSleepTime();

		//Don't start animation until timer expires
    }

	public void ResetTransform()
    {
		this.SpriteRandomizer.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
		transform.localScale = Vector3.one * Random.Range(0.75f, 1f);

		do
		{
			// Random points are redrawn until one lies outside the safe area.
			transform.position = RectTransformUtils.GetRandomContainedPoint(zfMonoBehaviourSingleton<LeafManager>.Instance.ValidArea);
		} while (RectTransformUtils.ContainsPoint(transform.position, zfMonoBehaviourSingleton<LeafManager>.Instance.SafeArea));

        this.SpriteRandomizer.SetSprite(Random.Range(int.MinValue, int.MaxValue));
	}

	public void ResetSleepTime()
	{
		// This is the int overload, so the delay is a whole number of seconds from 15 to 89.
		sleepTime = Random.Range(15, 90);
	}

    public void SetSpeed(float speed)
    {
        Animator.speed = speed;
    }

    public void UpdateTime(float deltaTime)
	{
		sleepTime -= deltaTime;

		if (sleepTime <= 0)
		{
			// Expiry only triggers the switch; Enter and Exit each reset the timer themselves.
			if (onBoard)
				this.Exit();
			else
				this.Enter();
		}
	}

	public void Enter()
	{
		Animator.Play("In");

		ResetSleepTime();
		ResetTransform();

		onBoard = true;

		// Moves the leaf to the last sibling position, after the other leaves.
		transform.SetAsLastSibling();
	}

	public void Exit()
	{
		Animator.Play("Out");

		ResetSleepTime();

		onBoard = false;

		transform.SetAsLastSibling();
	}

	public void Idle()
	{
		Animator.Play("Idle");

		this.ResetSleepTime();

		// Idle counts as on board, so the next timer expiry plays Out.
		onBoard = true;
	}

	public void Disable()
	{
		Animator.Play("Disabled");

		ResetSleepTime();
		ResetTransform();

		onBoard = false;
	}
}
