/*
 * Base for components that react when they gain or lose focus.
 */
using UnityEngine;

public abstract class AFocus : MonoBehaviour {
	public abstract void GainFocus();
	public abstract void LooseFocus();
}
