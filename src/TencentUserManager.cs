/*
 * Keeps the latest Tencent data in one lazily created shared instance. Each SetTencentData
 * overload is picked by the list's element type and replaces one list wholesale. Stranger icon
 * URLs build up in a dictionary, with a flag that marks the end of a batch.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 保存从腾讯 SDK 拉取的数据：好友、VIP、游戏数据、星星和陌生人头像
/// </summary>
public class TencentUserManager
{
    private static TencentUserManager ms_ins;

    public static TencentUserManager Ins()
    {
        if (ms_ins == null)
        {
            ms_ins = new TencentUserManager();
        }

        return ms_ins;
    }

    public string SelfOpenId;
    public List<TencentUserGameData> FriendGameData;
    public List<PlayerStarStruct> StarList;
    public List<RelationQQFriendsDetailRes_PlayerInfo> QQFriends;
    public List<GetQQFriends_VIPDetailInfo> QQVipInfo;
    public List<RelationWeinXinFriendsDetailRes_PlayerInfo> WxFriends;
    public Dictionary<string, string> StrangerIconUrls = new Dictionary<string, string>();
    public bool StrangerIconUrlEnd = false;

    public void SetTencentData(List<TencentUserGameData> friendInfo, string selfOpenId)
    {
        // The lists are stored by reference, not copied, so later changes to the caller's list
        // show up here. The open ID is replaced together with the friend data.
        FriendGameData = friendInfo;
        SelfOpenId = selfOpenId;
    }

    public void SetTencentData(List<PlayerStarStruct> starList)
    {
        StarList = starList;
    }

    public void SetTencentData(List<RelationQQFriendsDetailRes_PlayerInfo> qqFriends)
    {
        QQFriends = qqFriends;
    }

    public void SetTencentData(List<GetQQFriends_VIPDetailInfo> vipInfo)
    {
        QQVipInfo = vipInfo;
    }

    public void SetTencentData(List<RelationWeinXinFriendsDetailRes_PlayerInfo> wxFriends)
    {
        WxFriends = wxFriends;
    }

    public void SetStrangerIconUrl(string openId, string iconUrl)
    {
        // Adding any URL clears the end flag, so the flag is true only after SetStrangerIconUrlEnd
        // with no URL added since. A repeated open ID overwrites its earlier URL.
        StrangerIconUrlEnd = false;
        StrangerIconUrls[openId] = iconUrl;
    }

    public void SetStrangerIconUrlEnd()
    {
        StrangerIconUrlEnd = true;
    }

    public string MakeStringToJson(TencentPhotoMsgConfig cfg)
    {
        // Builds a two-key table from the config and returns React.JsonSerializer's encoding of
        // it. A null field becomes a null value, and a null cfg throws NullReferenceException.
        Hashtable ht = new Hashtable();
        ht.Add("imgNetUrl", cfg.imgNetUrl);
        ht.Add("imgLocalPath", cfg.imgLocalPath);
        return React.JsonSerializer.Encode(ht);
    }
}
