/*
 * Ties a Toggle to one language name. Init switches the toggle on when that language is current,
 * and ApplyLanguage, given the toggle's new state, recolours it and makes the language current if
 * the localization manager has it.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class SetLanguage : MonoBehaviour
{
	public string Language;

	public void Init()
	{
		if (LocalizationManager.CurrentLanguage == Language)
		{
			GetComponent<Toggle>().isOn = true;
		}
	}

	public void ApplyLanguage(bool value)
	{
		SoundManager.Instance.Play("Click");
		Toggle component = GetComponent<Toggle>();
		if (value)
		{
			// The normal colour is light when on (white, or 0.75 grey with a controller) and dark
			// when off; the highlighted and pressed colours are kept.
			component.colors = new ColorBlock
			{
				normalColor = ((!InputTypeHelper.Controller) ? new Color(1f, 1f, 1f, 1f) : new Color(0.75f, 0.75f, 0.75f, 1f)),
				highlightedColor = component.colors.highlightedColor,
				pressedColor = component.colors.pressedColor,
				colorMultiplier = 1f,
				fadeDuration = 0.1f
			};
			if (LocalizationManager.HasLanguage(Language))
			{
				LocalizationManager.CurrentLanguage = Language;
			}
		}
		else
		{
			component.colors = new ColorBlock
			{
				normalColor = ((!InputTypeHelper.Controller) ? new Color(0.3f, 0.3f, 0.3f, 1f) : new Color(0.25f, 0.25f, 0.25f)),
				highlightedColor = component.colors.highlightedColor,
				pressedColor = component.colors.pressedColor,
				colorMultiplier = 1f,
				fadeDuration = 0.1f
			};
		}
	}
}
