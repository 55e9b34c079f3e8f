/*
 * Slides a UI arrow beside the selected player's info panel with a springy tween. Update compares
 * the grandparent rect's size each frame and, when it changes, calls SelectPlayer again for the
 * stored index so the arrow follows the panels after a relayout.
 */
using UnityEngine;

public class ActivePlayerMarkerGO : MonoBehaviour
{
	public RectTransform arrow;
	private int selectedPlayerIndex;

	private Vector2 size;

	private void Awake()
	{
		size = transform.parent.parent.GetComponent<RectTransform>().rect.size;
	}

	private void Update()
	{
		if (size != transform.parent.parent.GetComponent<RectTransform>().rect.size)
		{
			size = transform.parent.parent.GetComponent<RectTransform>().rect.size;
			SelectPlayer(selectedPlayerIndex);
		}
	}

	public void Init()
	{
		selectedPlayerIndex = 0;
		arrow.anchoredPosition = new Vector3(-5f, -60f);
	}

	public void SelectPlayer(int index)
	{
		selectedPlayerIndex = index;
		// Running tweens on the arrow are killed first so a new selection does not compete with an
		// unfinished one.
		Go.killAllTweensWithTarget(arrow);
		Go.to(
			arrow,
			zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2,
			new GoTweenConfig()
				.setEaseType(GoEaseType.BackOut)
				.position(
					new Vector3(
						zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].transform.position.x,
						zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[index].transform.position.y
					) + arrow.TransformVector(new Vector3(-155f, 0f))
				)
			);
	}
}
