/// <summary>
/// The client's platform and version. RankManager.CheckClientVersion compares the version with the
/// server's part by part, so it must have three numeric parts: major.minor.patch.
/// </summary>
public class ClientEnum
{
    public enum OS
    {
        ANDROID = 0,
        IOS,
    }

    public const string ANDROID_VERSION = "1.0.0";
    public const string IOS_VERSION = "1.0.0";
}
