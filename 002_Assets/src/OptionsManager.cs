using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The options screen's animation speed. The GUI movement duration is the one set in the scene
/// divided by the speed; a game keeps the speed chosen on the slider where it likes. The screen's
/// slider and toggles show the settings as they are kept.
/// </summary>
public abstract class OptionsManager : zfMonoBehaviourSingleton<OptionsManager>
{
    public Slider SpeedSlider;
    public Toggle QualityToggle;

    private float baseDuration = -1f;

    protected abstract int speedSlider { get; set; }

    public void Init()
    {
        if (SpeedSlider != null)
        {
            SpeedSlider.value = speedSlider;
        }
        if (QualityToggle != null)
        {
            QualityToggle.isOn = QualityManager.Instance.QualitySetting;
        }
        foreach (SetLanguage language in GetComponentsInChildren<SetLanguage>())
        {
            language.Init();
        }
    }

    /// <summary>
    /// Sets the animation speed; -1 takes the speed chosen on the slider.
    /// </summary>
    public void SetSpeed(int speed)
    {
        if (baseDuration < 0f)
        {
            baseDuration = ParameterHolder.Instance.GUIMovementDuration;
        }
        if (speed < 0)
        {
            speed = speedSlider;
        }
        ParameterHolder.Instance.GUIMovementDuration = baseDuration / Mathf.Max(speed, 1);
    }

    /// <summary>
    /// The slider's handler: keeps the chosen speed for the next game.
    /// </summary>
    public void SpeedSlided(float value)
    {
        speedSlider = (int)value;
    }
}
