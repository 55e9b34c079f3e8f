/*
 * Names one analytics event; AmplitudeManager logs its class name and comma-joined values.
 */
using Assets._GarvoVoSharedScripts.Amplitude;

namespace Assets._GarvoVoLibs.Amplitude
{
    /// <summary>The more-games popup is opened.</summary>
    public class Crosspromo_Opened : AmplitudeEvent
    {
        public Crosspromo_Opened(params string[] values) : base(values)
        {
        }
    }
}
