/*
 * Forwards selection to its target: every navigation direction leads to the target, and in
 * controller mode selecting this object reselects the target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectableBuffer : Selectable
{
	/// <summary>
	/// Static and written by every instance each frame. It is true whenever pointer mode is off.
	/// </summary>
	public static bool PassSelect;

	public Selectable Selectable;

	protected override void Awake()
	{
		base.Awake();
		UpdateNavigation();
	}

	private void Update()
	{
		if (zfMonoBehaviourSingleton<InputTypeHelper>.Instance != null)
		{
			PassSelect = !zfMonoBehaviourSingleton<InputTypeHelper>.Instance.PointerActive;
		}
	}

	public void UpdateNavigation()
	{
		Navigation navigation = base.navigation;
		navigation.mode = Navigation.Mode.Explicit;
		navigation.selectOnDown = Selectable;
		navigation.selectOnUp = Selectable;
		navigation.selectOnLeft = Selectable;
		navigation.selectOnRight = Selectable;
		base.navigation = navigation;
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		if (PassSelect)
		{
			// Deferred so the switch happens after the current selection completes.
			Run.After(0.001f, delegate
			{
				EventSystem.current.SetSelectedGameObject(Selectable.gameObject);
			});
		}
	}
}
