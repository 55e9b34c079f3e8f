namespace Assets._GarvoVoSharedScripts.Amplitude
{
    /// <summary>
    /// Analytics events. The analytics service is not part of this program: each event is written
    /// to the client's log, with the device's id, instead of being sent.
    /// </summary>
    public class AmplitudeManager : zfMonoBehaviourSingleton<AmplitudeManager>
    {
        /// <summary>
        /// Whether a game is being played.
        /// </summary>
        public bool InGame;

        public void SendAmplitudeEvent(AmplitudeEvent amplitudeEvent)
        {
            global::_GarvoVoLibs.Db.Log("Analytics event of device " + Analytics.AnalyticsManager.GetDeviceId() + ": " + amplitudeEvent);
        }
    }

    /// <summary>
    /// An analytics event: its name and its values, in the order the event lists them.
    /// </summary>
    public abstract class AmplitudeEvent
    {
        private readonly string[] values;

        protected AmplitudeEvent(string[] values)
        {
            this.values = values;
        }

        public override string ToString()
        {
            return GetType().Name + ": " + string.Join(", ", values);
        }
    }
}
