// Stand-in for Unity's Debug: each message is one line on stdout (the game's log).
using System;

namespace UnityEngine {
    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
