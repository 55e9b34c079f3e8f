/*
 * Hidden at start; when clicked, asks a yes/no question and quits on yes.
 */
using UnityEngine;

public class ExitGameButton : MonoBehaviour {
	void Start() {
		gameObject.SetActive(false);
	}
	public void OnClick() {
		YesNoActionPanelManager.Instance.Init( I2.Loc.ScriptLocalization.Get( "Really quit" ), Application.Quit, () => { } );
	}
}
