/*
 * Shows the Focus object on gaining focus and hides it on losing it.
 */
using UnityEngine;


public class ActivateOnFocus : AFocus {
	public GameObject Focus;

	public override void GainFocus()
	{
		Focus.SetActive(true);
	}

	public override void LooseFocus()
	{
		Focus.SetActive(false);
	}
}
