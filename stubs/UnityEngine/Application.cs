// Stand-in for Unity's Application: an Android player, version 1.0, data kept in a folder (GAME_DATA_PATH,
// else game-data under the temp folder); OpenURL prints the address the phone's browser would open.
using System;
using System.IO;

namespace UnityEngine {
    public static class Application {
        internal static string _persistentDataPath =
            Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "game-data");

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version => "1.0";

        public static string persistentDataPath {
            get {
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
        }

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }
}
