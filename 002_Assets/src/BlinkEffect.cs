/*
 * Pulses an Image's colour between a rest and a blink colour. Blink(true) starts a coroutine that
 * swings between them every half second; Blink(false) ends the current swing early and fades back
 * to rest. Break stops the coroutine at once and snaps to the rest colour, and SetBlinkMode
 * chooses the colour pair.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkEffect : MonoBehaviour
{
	public enum BlinkMode
	{
		Normal,
		Warning,
		Error
	}

	private Image image;

	private bool isActive;
	private bool breakCycle;

	private Color restColor = new Color(1f, 1f, 1f, 1f);
	private Color blinkColor = new Color(0.75f, 0.75f, 0.75f, 0.75f);

	public void Blink(bool activate)
	{
		// A coroutine starts only when not already active, so repeated Blink(true) calls don't
		// stack routines.
		if (activate && !isActive)
		{
			isActive = true;
			breakCycle = false;
			StartCoroutine(BlinkRoutine());
		}
		else if (!activate && isActive)
		{
			isActive = false;
		}
	}

	public void Break()
	{
		// Break can run before any blink, so the image is fetched here if still unset.
		if (image == null)
		{
			image = GetComponent<Image>();
		}
		image.color = restColor;
		// Break stops the running blink; the next Blink(true) clears breakCycle and starts
		// again.
		StopAllCoroutines();
		isActive = false;
		breakCycle = true;
	}

	public void SetBlinkMode(BlinkMode mode)
	{
		switch (mode)
		{
			case BlinkMode.Normal:
				restColor = new Color(1f, 1f, 1f, 1f);
				blinkColor = new Color(0.75f, 0.75f, 0.75f, 0.75f);
				break;
			case BlinkMode.Error:
				restColor = new Color(1f, 0.75f, 0.75f, 1f);
				blinkColor = new Color(1f, 0.25f, 0.25f, 0.5f);
				break;
		}
	}

	System.Collections.IEnumerator BlinkRoutine()
	{
		image = GetComponent<Image>();

		// Blink until toggled off.
		bool blinkToNormal = false;
		float timer = 0f;
		while (isActive)
		{
			if (breakCycle)
			{
				break;
			}

			while (timer < 1f && isActive)
			{
				if (breakCycle)
				{
					break;
				}

				// Doubling deltaTime makes each swing last about half a second; the direction
				// flips once timer reaches 1.
				timer += Time.deltaTime * 2f;
				if (blinkToNormal)
				{
					image.color = LerpColor(blinkColor, restColor, timer);
				}
				else
				{
					image.color = LerpColor(restColor, blinkColor, timer);
				}

				yield return 0;
			}

			blinkToNormal = !blinkToNormal;
			timer = 0f;
		}

		// Fade colors to normal if breakCycle isn't called.
		Color currentColor = image.color;
		timer = 0f;
		while (timer < 1f)
		{
			if (breakCycle)
			{
				break;
			}

			// Six times deltaTime gives a fade of about a sixth of a second.
			timer += Time.deltaTime * 6f;
			image.color = LerpColor(currentColor, restColor, timer);

			yield return 0;
		}
	}

	/// <summary>
	/// RGB goes through Vector3.Lerp and alpha through Mathf.Lerp; both clamp t to 0..1, so a timer
	/// that overshoots 1 lands exactly on c2.
	/// </summary>
	private Color LerpColor(Color c1, Color c2, float t)
	{
		Vector3 v1 = new Vector3(c1.r, c1.g, c1.b);
		Vector3 v2 = new Vector3(c2.r, c2.g, c2.b);

		Vector3 v = Vector3.Lerp(v1, v2, t);

		return new Color(v.x, v.y, v.z, Mathf.Lerp(c1.a, c2.a, t));
	}
}
