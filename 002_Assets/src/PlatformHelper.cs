/*
 * Reports whether the game runs on Windows, macOS or Linux, either in the editor or as a
 * standalone player; every other platform gives false.
 */
using UnityEngine;

public static class PlatformHelper {

    public static bool OnDesktop() {
        switch (Application.platform) {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.LinuxEditor:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.LinuxPlayer:
                return true;
            default:
                return false;
        }
    }
}
