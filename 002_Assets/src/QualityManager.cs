/*
 * Stores a quality on/off flag in PPrefs under "QualitySetting", defaulting to on, and mirrors it
 * onto the active state of every object in QualityObjects.
 */
using UnityEngine;

public class QualityManager : zfMonoBehaviourSingleton<QualityManager>
{
	public GameObject[] QualityObjects;

	public bool QualitySetting
	{
		get
		{
			return PPrefs.GetInt("QualitySetting", 1) == 1;
		}
		set
		{
			PPrefs.SetInt("QualitySetting", value ? 1 : 0);
			foreach (GameObject gameObject in QualityObjects)
			{
				gameObject.SetActive(value);
			}
		}
	}

	public void Start()
	{
		bool qualitySetting = QualitySetting;
		foreach (GameObject gameObject in QualityObjects)
		{
			gameObject.SetActive(qualitySetting);
		}
	}
}
