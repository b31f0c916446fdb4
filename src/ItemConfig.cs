/// <summary>
/// 道具配置：表情编号对应的道具图标
/// </summary>
public class ItemConfig
{
    public string face;
    public string icon_atlas;
    public string icon;
}
