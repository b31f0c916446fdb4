public class MenuPlatform
{
    /// <summary>
    /// 打开界面时忽略打开动画的时长
    /// </summary>
    public static bool igoneOpenAnimDur = false;
}
