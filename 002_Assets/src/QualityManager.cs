using UnityEngine;

/// <summary>
/// Persists a single on/off graphics quality flag and keeps every object in QualityObjects active
/// only while it is on.
/// </summary>
public class QualityManager : zfMonoBehaviourSingleton<QualityManager>
{
	public GameObject[] QualityObjects;

	public bool QualitySetting
	{
		get
		{
			// Defaults to on when nothing has been stored yet; any stored value other than 1 reads
			// as off.
			return PPrefs.GetInt("QualitySetting", 1) == 1;
		}
		set
		{
			int num = (value ? 1 : 0);
			PPrefs.SetInt("QualitySetting", num);
			GameObject[] qualityObjects = QualityObjects;
			foreach (GameObject gameObject in qualityObjects)
			{
				gameObject.SetActive(value);
			}
		}
	}

	public void Start()
	{
		// Reapplies the stored setting on load, since the setter only runs when the value is
		// changed.
		bool qualitySetting = QualitySetting;
		GameObject[] qualityObjects = QualityObjects;
		foreach (GameObject gameObject in qualityObjects)
		{
			gameObject.SetActive(qualitySetting);
		}
	}
}
