/*
 * Builds, once, a scrollable grid of profile pictures, four per row, and wires each cell to report
 * its choice to the profile manager. Init sets a flag, then asynchronously fetches the available
 * pictures. For each group of four it instantiates a row prefab, fills or destroys each cell, and
 * appends the row under PicContent. With controller input it also links each cell to its upper and
 * left neighbours, sends cancel back to hiding the picker, and then sets the scroll position after
 * a short delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ProfilePicChooserManager : zfMonoBehaviourSingleton<ProfilePicChooserManager>
{
	public GameObject PicRowPrefab;

	public Transform PicContent;

	public ScrollRect ScrollRect;

	public Button CancelButton;

	/// <summary>
	/// Set on the first Init call and never reset, so the rows are built only once.
	/// </summary>
	private bool initialized;

	public void Init()
	{
		if (this.initialized)
		{
			return;
		}
		this.initialized = true;
		// With a controller, cancel on the Cancel button hides the picker; with other input the
		// button is left as it is.
		if (InputTypeHelper.Controller && this.CancelButton && this.CancelButton.GetComponent<ActionOnCancel>())
		{
			this.CancelButton.GetComponent<ActionOnCancel>().Action = delegate
			{
				zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.HideProfilePicPicker();
			};
		}
		zfMonoBehaviourSingleton<ProfilePicsRepo>.Instance.GetAvailableProfilePics().Done(delegate(List<zfTuple<string, Texture2D>> list)
		{
			int i;
			// Steps by four because each row holds four cells; for example, 10 pictures give rows
			// starting at 0, 4 and 8.
			for (i = 0; i < list.Count; i += 4)
			{
				GameObject newRow = UnityEngine.Object.Instantiate(this.PicRowPrefab);
				for (int j = 0; j < 4; j++)
				{
					// Takes the first four children of the row as its cells, in left-to-right
					// order.
					GameObject gameObject = newRow.transform.GetChild(j).gameObject;
					// pictureIndex is captured per cell, so each click listener selects its own
					// picture rather than the last index of the loop.
					int pictureIndex = i + j;
					// For 10 pictures, the last row's cells with index 10 and 11 are destroyed,
					// leaving two cells.
					if (pictureIndex >= list.Count)
					{
						UnityEngine.Object.Destroy(gameObject);
						continue;
					}
					gameObject.GetComponent<RawImage>().texture = list[pictureIndex].Item2;
					gameObject.GetComponent<Button>().onClick.AddListener(delegate
					{
						zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.ImageChosen(list[pictureIndex].Item1);
					});
					if (!InputTypeHelper.Controller)
					{
						continue;
					}
					// The new row has no parent yet, so the last child of PicContent is the row
					// above it; the first row has none and skips this.
					if (this.PicContent.childCount > 0)
					{
						Transform rowAbove = this.PicContent.GetChild(this.PicContent.childCount - 1);
						if (rowAbove.childCount > j)
						{
							Transform cellAbove = rowAbove.GetChild(j);
							if (gameObject.GetComponent<Selectable>() && cellAbove.GetComponent<Selectable>())
							{
								// Links both ways: down from the cell above to this cell, and up
								// from this cell to it.
								NavigationHelper.Set(cellAbove.GetComponent<Selectable>(), null, gameObject.GetComponent<Selectable>(), null, null);
								NavigationHelper.Set(gameObject.GetComponent<Selectable>(), cellAbove.GetComponent<Selectable>(), null, null, null);
							}
						}
					}
					if (j > 0)
					{
						Transform cellLeft = newRow.transform.GetChild(j - 1);
						if (gameObject.GetComponent<Selectable>() && cellLeft.GetComponent<Selectable>())
						{
							NavigationHelper.Set(cellLeft.GetComponent<Selectable>(), null, null, null, gameObject.GetComponent<Selectable>());
							NavigationHelper.Set(gameObject.GetComponent<Selectable>(), null, null, cellLeft.GetComponent<Selectable>(), null);
						}
					}
					// Cancel and submit on a cell both move selection back to the profile
					// manager's ChangeProfilePicButton.
					if (gameObject.GetComponent<SelectOnCancel>())
					{
						gameObject.GetComponent<SelectOnCancel>().Selectable = zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.ChangeProfilePicButton;
					}
					if (gameObject.GetComponent<SelectOnSubmit>())
					{
						gameObject.GetComponent<SelectOnSubmit>().Selectable = zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.ChangeProfilePicButton;
					}
					if (gameObject.GetComponent<ActionOnCancel>())
					{
						gameObject.GetComponent<ActionOnCancel>().Action = delegate
						{
							zfMonoBehaviourSingleton<ProfileManagerBase>.Instance.HideProfilePicPicker();
						};
					}
				}
				// The row is parented only after its cells are linked, which keeps the lookup of
				// the row above pointing at the previous row; scale and position are reset after
				// reparenting.
				newRow.transform.SetParent(this.PicContent);
				newRow.transform.localScale = new Vector3(1f, 1f, 1f);
				newRow.transform.localPosition = default(Vector3);
			}
			// When there are pictures, every direction from the Cancel button leads to the first
			// cell; when there are none, the button's navigation is reset.
			if (InputTypeHelper.Controller)
			{
				if (this.PicContent.childCount > 0)
				{
					Transform firstRow = this.PicContent.GetChild(0);
					if (firstRow.childCount > 0)
					{
						Transform firstCell = firstRow.GetChild(0);
						if (firstCell.GetComponent<Selectable>() && this.CancelButton)
						{
							NavigationHelper.Set(this.CancelButton, firstCell.GetComponent<Selectable>(), firstCell.GetComponent<Selectable>(), firstCell.GetComponent<Selectable>(), firstCell.GetComponent<Selectable>());
						}
					}
				}
				else if (this.CancelButton)
				{
					NavigationHelper.Reset(this.CancelButton, true, true, true, true);
				}
			}
			// Runs 0.1 seconds after the rows are added; a normalized y of 1 is the top of the
			// content.
			Run.After(0.1f, delegate
			{
				this.ScrollRect.normalizedPosition = new Vector2(1f, 1f);
			});
		});
	}
}
