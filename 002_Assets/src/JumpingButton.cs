/*
 * Makes a child transform hop repeatedly while jumping is on. Each hop is a quick ease-out rise by
 * JumpHeight over a quarter of JumpTime, a bouncing fall over the remaining three quarters, then a
 * rest of BreakTime. Only one coroutine runs at a time, and turning jumping off lets the current
 * cycle finish its wait and stop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class JumpingButton : MonoBehaviour
{
	public Transform AnimatedButton;

	public float JumpHeight = 15;
	public float JumpTime = 0.8f;
	public float BreakTime = 0.4f;

	public bool IsJumping()
	{
		return this.jumping;
	}

	public void SetJumping(bool jumping)
	{
		this.jumping = jumping;

		// coroutineRunning stops a second loop from starting when SetJumping(true) is called while
		// one is still active.
		if (this.jumping && !this.coroutineRunning)
		{
			this.StartCoroutine(this.Jump());
		}
	}

	IEnumerator Jump()
	{
		this.coroutineRunning = true;

		while (this.jumping)
		{
			// Resetting to zero each cycle keeps the relative tweens from drifting.
			AnimatedButton.localPosition = Vector3.zero;

			Go.to(this.AnimatedButton, JumpTime * 0.25f, new GoTweenConfig()
				.setEaseType(GoEaseType.SineOut)
				.localPosition(new Vector3(0, JumpHeight), true)
				.onComplete(onComplete1 =>
				{
					Go.to(AnimatedButton, JumpTime * 0.75f, new GoTweenConfig()
						.setEaseType(GoEaseType.BounceOut)
						.localPosition(new Vector3(0, -JumpHeight), true));
				}));

			// With the defaults, one cycle lasts 0.8 + 0.4 = 1.2 s.
			yield return new WaitForSeconds(this.JumpTime + this.BreakTime);
		}

		this.coroutineRunning = false;
	}

	private bool jumping;
	private bool coroutineRunning;
}
