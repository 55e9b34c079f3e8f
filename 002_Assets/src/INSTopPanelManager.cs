/*
 * Refreshes the top panel's data every frame and treats a press of the Escape key as a back press.
 */
using UnityEngine;

public class INSTopPanelManager : TopPanelManager 
{
	private void Update()
	{
		UpdateData();

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackPressed();
		}
	}
}
