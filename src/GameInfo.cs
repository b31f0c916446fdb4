/// <summary>
/// Holds process-wide game settings: a lazily created shared instance whose platform type starts as
/// Android, plus a static CPU flag that starts false.
/// </summary>
public class GameInfo
{
    public enum EPlatformType
    {
        Android,
        IOS,
    }

    public static bool IS_INTEL_CPU = false;

    private static GameInfo ms_instance;

    public static GameInfo Instance()
    {
        if (ms_instance == null)
        {
            ms_instance = new GameInfo();
        }

        return ms_instance;
    }

    public EPlatformType PlatformType = EPlatformType.Android;
}
