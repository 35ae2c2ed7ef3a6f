// Stand-in for the SDK types that src/'s interfaces name (ads, Play Games, Play services): empty, so those files compile.
using System;

namespace Com.Google.Android.Gms.Common.Api {
    public class Status { }
}

namespace GoogleMobileAds.Api {
    public class AdSize { }

    public class AdRequest { }

    public class AdFailedToLoadEventArgs : EventArgs { }
}

namespace GooglePlayGames.Native.PInvoke {
    public class PlatformConfiguration { }
}

namespace GooglePlayGames.BasicApi.Multiplayer {
    public class Invitation { }

    public class TurnBasedMatch { }
}

namespace GooglePlayGames.BasicApi.Nearby {
    public class EndpointDetails { }
}

namespace GooglePlayGames.BasicApi.Events {
    public interface IEvent { }

    public enum ResponseStatus { }
}
