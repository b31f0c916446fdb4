/*
 * Plain data shapes for the Tencent friend features: the request and reply for friends' game data
 * and star lists, QQ and WeChat friend profiles, QQ VIP status, and share-image settings. These
 * types hold fields only, with no behaviour.
 */
using System.Collections.Generic;

public class GetAllFriendInfoReq
{
    public int cmd;
    public string token;
    public bool isQQ;
    public bool isIos;
    public ulong selfPlayerUID;
    public string selfOpenID;
    public List<string> allOpenID;
}

/// <summary>
/// The field names and types match those of GetAllFriendInfoReq's reply shape, keyed by selfOpenID,
/// with one TencentUserGameData and PlayerStarStruct entry per friend.
/// </summary>
public class GetAllFriendInfoRes
{
    public string selfOpenID;
    public List<TencentUserGameData> friendInfo;
    public List<PlayerStarStruct> starList;
}

public class TencentUserGameData
{
    public string OpenId;
    public ulong RoleId;
    public string RoleName;
    public ushort RoleLevel;
    public uint RoleJob;
    public uint RoleBattleNum;
    public int WeaponID;
    public int WeaponLevel;
    public int HeadID;
    public int HeadLevel;
    public int ClothID;
    public int ClothLevel;
    public int GlovesID;
    public int GlovesLevel;
    public int ShoesID;
    public int ShoesLevel;
}

public class PlayerStarStruct
{
    public string friendOpenID;
    public uint friendPlayerID;
    public string roleName;
    public uint friendSentStarNum;
    public bool alreadyRev;
}

public class RelationQQFriendsDetailRes_PlayerInfo
{
    public string openid;
    public string nickName;
    public string gender;
    public string figureurl_qq;
}

public class GetQQFriends_VIPDetailInfo
{
    public string openid;
    public int is_qq_vip;
    public int qq_vip_level;
    public int is_qq_year_vip;
}

public class RelationWeinXinFriendsDetailRes_PlayerInfo
{
    public string openid;
    public int sex;
    public string provice;
    public string city;
    public string picture;
}

/// <summary>
/// 分享图片的配置：网络地址和保存后的本地路径
/// </summary>
public class TencentPhotoMsgConfig
{
    public string imgNetUrl;
    public string imgLocalPath;
}

/// <summary>
/// The QQ and WeChat subclasses add no members, so the two configs differ only by type.
/// TencentUserManager.MakeStringToJson accepts either one.
/// </summary>
public class TencentQQPhotoMsgConfig : TencentPhotoMsgConfig
{
}

public class TencentWxPhotoMsgConfig : TencentPhotoMsgConfig
{
}
