/*
 * Returns a per-device id kept in player prefs. The first time, when the lookup falls back to the
 * "null" default, it creates and stores a new GUID.
 */
using System;
using System.Text;

namespace Assets._GarvoVoSharedScripts.Analytics
{
    public static class AnalyticsManager
    {
        private const string playerPrefsId = "ddnetanalyticsdeviceid";

        public static string GetDeviceId()
        {
            string deviceId = PPrefs.GetString(playerPrefsId, "null");

            if (deviceId == "null")
            {
                deviceId = Guid.NewGuid().ToString();
                PPrefs.SetString(playerPrefsId, deviceId);
            }

            return deviceId;
        }
    }
}
