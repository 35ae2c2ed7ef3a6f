// Stand-in for the ad service (UnityEngine.Advertisements): ready unless a test says not; showing an ad prints a line.
using System;

namespace UnityEngine.Advertisements {
    public static class Advertisement {
        public static bool ready = true;

        public static bool IsReady() => ready;

        public static void Show() {
            Console.WriteLine("Ad shown");
        }
    }
}
