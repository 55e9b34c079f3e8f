/*
 * Static helpers that edit a Selectable's navigation targets by copying its Navigation value,
 * changing fields and assigning it back.
 */
using UnityEngine.UI;

public static class NavigationHelper
{
	public static void Set(Selectable selectable, Selectable up = null, Selectable down = null, Selectable left = null, Selectable right = null)
	{
		// Navigation is a struct, so the copy has to be written back at the end. Null arguments
		// leave existing targets unchanged.
		Navigation navigation = selectable.navigation;
		if (up != null)
		{
			navigation.selectOnUp = up;
		}
		if (down != null)
		{
			navigation.selectOnDown = down;
		}
		if (left != null)
		{
			navigation.selectOnLeft = left;
		}
		if (right != null)
		{
			navigation.selectOnRight = right;
		}
		selectable.navigation = navigation;
	}

	public static void SetAll(Selectable selectable, Selectable target)
	{
		Set(selectable, target, target, target, target);
	}

	public static void Reset(Selectable selectable, bool up = false, bool down = false, bool left = false, bool right = false)
	{
		// The flags choose which directions to clear, and false leaves a direction alone.
		Navigation navigation = selectable.navigation;
		if (up)
		{
			navigation.selectOnUp = null;
		}
		if (down)
		{
			navigation.selectOnDown = null;
		}
		if (left)
		{
			navigation.selectOnLeft = null;
		}
		if (right)
		{
			navigation.selectOnRight = null;
		}
		selectable.navigation = navigation;
	}

	public static void ResetAll(Selectable selectable)
	{
		Reset(selectable, up: true, down: true, left: true, right: true);
	}
}
