/// <summary>
/// A lazily created shared holder of the current player's role ID, which starts at zero.
/// </summary>
public class MyPlayerInfo
{
    private static MyPlayerInfo ms_instance;

    public static MyPlayerInfo Instance()
    {
        if (ms_instance == null)
        {
            ms_instance = new MyPlayerInfo();
        }

        return ms_instance;
    }

    public ulong RoleID;
}
