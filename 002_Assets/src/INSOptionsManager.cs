public class INSOptionsManager : OptionsManager
{
    protected override int speedSlider
    {
        get
        {
            // Defaults to 1 when no speed has been stored.
            return PPrefs.GetInt("SpeedSlider", 1);
        }
        set
        {
            PPrefs.SetInt("SpeedSlider", value);
        }
    }
}
