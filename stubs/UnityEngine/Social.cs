// Stand-in for Unity's Social (the leaderboard service): sign-in is not rebuilt, so the player is never authenticated.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
    public static class Social {
        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ShowLeaderboardUI() {
            Debug.Log("Social: ShowLeaderboardUI");
        }

        private class LocalUser : ILocalUser {
            public bool authenticated {
                get { return false; }
            }

            public void Authenticate(Action<bool> callback) {
                Debug.Log("Social: sign-in refused");
                callback(false);
            }
        }
    }
}
