// Stand-in for the platform SDK (not the real SDK): its share is not rebuilt; the stand-in keeps what was shared.
/// <summary>The platform SDK's entry point.</summary>
public class PlatformSdkManager
{
    public static readonly PlatformSdkManager Instance = new PlatformSdkManager();

    /// <summary>The URL shared last, or null.</summary>
    public string LastSharedUrl { get; private set; }

    public void ShareInterface(string url) { LastSharedUrl = url; }
}
