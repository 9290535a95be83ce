// Stand-in for Unity's ILocalUser: the player signed in to the leaderboard service.
using System;

namespace UnityEngine.SocialPlatforms {
    public interface ILocalUser {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
