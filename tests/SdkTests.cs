/*
 * Drives SDKManager_Tencent from two sides. The game side calls its methods directly. The native
 * side sends messages through Host.SendMessage to the object named SDKManager_Tencent. Host.Frames
 * lets pending coroutines and HTTP requests finish. Those requests are answered by the MSDK server
 * that Support starts from its users.json data. Effects are read from the manager's fields,
 * TencentUserManager, Host.AndroidCalls, Host.Labels and GameServer.Received.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Datas.Struct.Server;
using UnityEngine;
using Xunit;

public class SdkTests
{
    /// <summary>
    /// A new component for each test, added after the constructor has reset the scene.
    /// </summary>
    readonly SDKManager_Tencent sdk;

    public SdkTests()
    {
        Support.NewScene();
        // The object name must match the target used by Native, or native messages reach nothing.
        sdk = new GameObject("SDKManager_Tencent").AddComponent<SDKManager_Tencent>();
    }

    static void Native(string method, string argument = "") => Host.SendMessage("SDKManager_Tencent", method, argument);

    /// <summary>
    /// Type 0 logs in as QQ and 1 as Wx. Two frames give the friend request time to return.
    /// </summary>
    static void Login(string openId, string token, int type)
    {
        Native("SetToken", "{\"Token\":\"" + token + "\",\"OpenId\":\"" + openId + "\",\"PayToken\":\"p\",\"Pf\":\"pf\",\"Pf_Key\":\"pk\",\"Type\":" + type + "}");
        Host.Frames(2);
    }

    [Fact]
    public void QQLoginSetsTheTokenCallsBackAndStoresTheQQFriends()
    {
        bool called = false;
        sdk.LoginQQ(() => called = true);
        Login("qq_alice", "ta", 0);
        Assert.True(called);
        Assert.Equal(("ta", "qq_alice", "p", "pf", "pk", SDKManager_Tencent.LoginTpye.QQ), (sdk.Token, sdk.OpenId, sdk.PayToken, sdk.Pf, sdk.Pf_Key, sdk.Type));
        Assert.Equal(new[] { "qq_bob Bob http://q/bob/40", "qq_carol Carol http://q/carol/40" },
            TencentUserManager.Ins().QQFriends.Select(f => f.openid + " " + f.nickName + " " + f.figureurl_qq));
    }

    [Fact]
    public void WxLoginStoresTheWxFriends()
    {
        sdk.LoginWx(() => { });
        Login("wx_dave", "td", 1);
        var erin = Assert.Single(TencentUserManager.Ins().WxFriends);
        // The Wx picture gains 46 in the same way, and sex and city are copied from users.json.
        Assert.Equal(("wx_erin", 2, "Chengdu", "http://w/erin/46"), (erin.openid, erin.sex, erin.city, erin.picture));
    }

    [Fact]
    public void AnEmptyTokenDoesNothingAndLoginOutClears()
    {
        bool called = false;
        sdk.LoginQQ(() => called = true);
        // An empty argument runs no callback, and Token stays null.
        Native("SetToken");
        Assert.False(called);
        Assert.Null(sdk.Token);
        Login("qq_alice", "ta", 0);
        sdk.LoginOut();
        // Logging out sets both strings to empty and the type to Count.
        Assert.Equal(("", "", SDKManager_Tencent.LoginTpye.Count), (sdk.Token, sdk.OpenId, sdk.Type));
    }

    [Fact]
    public void SetUserInfoGivesTheNickName()
    {
        string nick = null;
        sdk.QueryInfoCallback = n => nick = n;
        // Only NickName reaches QueryInfoCallback.
        Native("SetUserInfo", "{\"NickName\":\"Alice\",\"OpenId\":\"qq_alice\"}");
        Assert.Equal("Alice", nick);
    }

    [Fact]
    public void StartQueryStoresTheFriendsGameDataAndStars()
    {
        Login("qq_alice", "ta", 0);
        // Of the two asked friends, only qq_bob has game data in users.json, so a single entry
        // comes back.
        sdk.StartQuery(7, "game-token", "http://127.0.0.1:" + Support.Port + "/", new List<string> { "qq_bob", "qq_carol" });
        Host.Frames(2);
        var users = TencentUserManager.Ins();
        Assert.Equal("qq_alice", users.SelfOpenId);
        var bob = Assert.Single(users.FriendGameData);
        Assert.Equal(("qq_bob", 2UL, "B", (ushort)12, 7), (bob.OpenId, bob.RoleId, bob.RoleName, bob.RoleLevel, bob.WeaponID));
        var star = Assert.Single(users.StarList);
        // Bob's starsSent entry of 3 becomes friendSentStarNum, and friendPlayerID equals his
        // RoleId of 2.
        Assert.Equal(("qq_bob", 2U, 3U, false), (star.friendOpenID, star.friendPlayerID, star.friendSentStarNum, star.alreadyRev));
    }

    [Fact]
    public void FetchQQVipDataStoresTheAskedIds()
    {
        Login("qq_alice", "ta", 0);
        sdk.FetchQQVipData(new List<string> { "qq_alice", "qq_bob" });
        Host.Frames(2);
        // qq_bob has no VIP fields in users.json, so all three of his values read 0.
        Assert.Equal(new[] { "qq_alice 1 5 1", "qq_bob 0 0 0" },
            TencentUserManager.Ins().QQVipInfo.Select(v => $"{v.openid} {v.is_qq_vip} {v.qq_vip_level} {v.is_qq_year_vip}"));
    }

    [Theory]
    [InlineData("qq_alice", "ta", 0, "qq_bob", "http://q/bob/40")]
    [InlineData("wx_dave", "td", 1, "wx_erin", "http://w/erin/46")]
    public void StrangerIconsAreStoredThenMarkedEnded(string self, string token, int type, string stranger, string url)
    {
        Login(self, token, type);
        // Cleared first, so the check below sees only this request's answer.
        TencentUserManager.Ins().StrangerIconUrls.Clear();
        sdk.GetStrangerIconUrl(new List<string> { stranger });
        Host.Frames(2);
        Assert.Equal(url, TencentUserManager.Ins().StrangerIconUrls[stranger]);
        Assert.True(TencentUserManager.Ins().StrangerIconUrlEnd);
    }

    [Fact]
    public void PayHandsTheOrderToAndroidAndOnlyTheCallbackRefreshesTheBalance()
    {
        sdk.Pay(6, "1", "Alice", "60", channel: 4);
        // The Android call is "GamePay " followed by JSON, and the 8-character prefix is cut off
        // before decoding.
        var pay = (Hashtable)React.JsonSerializer.Decode(Host.AndroidCalls.Single(c => c.StartsWith("GamePay ")).Substring(8));
        Assert.Equal("1 Alice 60 4", $"{pay["zoneId"]} {pay["roleName"]} {pay["saveValue"]} {pay["channel"]}");
        Host.Frames(5);
        // Paying alone sends nothing to the game server, even after five frames.
        Assert.Empty(GameServer.Received);
        // The native pay callback with code 0 sends exactly one balance refresh, marked MidasPay.
        Native("MidasPayCallBack", "0");
        Assert.Equal("MidasPay", Assert.IsType<CGRefreshBalanceReq>(Assert.Single(GameServer.Received)).paymentType);
        sdk.LaunchNet("b", "r", "d");
        Assert.Contains(Host.AndroidCalls, c => c.StartsWith("GetMp {"));
    }

    [Fact]
    public void ShareCallsAndroidOnlyAfterALogin()
    {
        sdk.Share("ShareUrl", "{}");
        // Before any login, Share does not reach Android.
        Assert.DoesNotContain("ShareUrl {}", Host.AndroidCalls);
        Login("qq_alice", "ta", 0);
        sdk.Share("ShareUrl", "{}");
        Assert.Contains("ShareUrl {}", Host.AndroidCalls);
    }

    [Theory]
    [InlineData("qq_alice", "ta", 0, "Debug 分享给好友返回码:0")]
    [InlineData("wx_dave", "td", 1, "shared with wx_erin")]
    public void ShareToReachesTheStandIn(string self, string token, int type, string answer)
    {
        Login(self, token, type);
        // The expected text depends on the login type: a debug return-code line for QQ, and a line
        // naming the friend for Wx.
        sdk.ShareTo(new List<string> { "wx_erin" });
        Host.Frames(2);
        Assert.Contains(Host.AndroidCalls, c => c.Contains(answer));
    }

    [Theory]
    [InlineData(true, "QQPhoto")]
    [InlineData(false, "WxPhoto")]
    public void APhotoShareSavesAJpgAndHandsItsPathToAndroid(bool qq, string prefix)
    {
        Login("qq_alice", "ta", 0);
        string image = Path.Combine(Support.Dir, "photo.jpg");
        // The bytes start with the JPEG start-of-image marker.
        File.WriteAllBytes(image, new byte[] { 0xFF, 0xD8, 1, 2 });
        if (qq) sdk.ShareQQPhoto("ShareQQPhoto", new TencentQQPhotoMsgConfig { imgNetUrl = "file://" + image });
        else sdk.ShareWxPhoto("ShareWxPhoto", new TencentWxPhotoMsgConfig { imgNetUrl = "file://" + image });
        Host.Frames(2);
        // The last Android call is split into its method name and its JSON argument.
        string[] call = Host.AndroidCalls.Last().Split(' ', 2);
        Assert.Equal("Share" + prefix, call[0]);
        string saved = (string)((Hashtable)React.JsonSerializer.Decode(call[1]))["imgLocalPath"];
        Assert.StartsWith(Path.Combine(Support.Dir, prefix), saved);
        // The image saved under Support.Dir with the prefix is byte for byte the source file.
        Assert.Equal(File.ReadAllBytes(image), File.ReadAllBytes(saved));
    }

    [Fact]
    public void EscapeAsksAndOnlyOkQuits()
    {
        // Escape opens a confirm box with OK and Cancel.
        Host.PressKey(KeyCode.Escape);
        Host.Frames(1);
        Assert.Equal(new[] { "确定要退出游戏吗？", "[OK]", "[Cancel]" }, Host.Labels);
        Host.Click("Cancel");
        Host.Frames(2);
        Assert.False(Host.QuitCalled);
        // Cancel closes the box without quitting.
        Assert.Empty(Host.Labels);
        Host.PressKey(KeyCode.Escape);
        Host.Frames(1);
        Host.Click("OK");
        Host.Frames(1);
        Assert.True(Host.QuitCalled);
    }

    [Fact]
    public void ShowErrorOpensAnOkOnlyBox()
    {
        Native("ShowError", "no network");
        Host.Frames(1);
        // The box that ShowError opens carries only the message and OK.
        Assert.Equal(new[] { "no network", "[OK]" }, Host.Labels);
    }

    [Fact]
    public void AnApkDownloadIsAskedForAndItsStateShown()
    {
        Native("reDownloadApk");
        Assert.Contains("DownloadApk 1.0.0", Host.AndroidCalls);
        // 0.5 is shown as 50%.
        Native("nativeDownloadProgress", "0.5");
        Host.Frames(1);
        Assert.Equal(new[] { "downloading ... 50%" }, Host.Labels);
        Native("nativeDownloadComplete", "game.apk");
        Host.Frames(1);
        Assert.Equal(new[] { "download complete: game.apk 100%" }, Host.Labels);
        // A failure shows its reason together with an OK button.
        Native("nativeDownloadFailed", "disk full");
        Host.Frames(1);
        Assert.Equal(new[] { "download failed: disk full", "[OK]" }, Host.Labels);
        Native("setLoadingPriorityLow");
        Assert.Equal(ThreadPriority.Low, Application.backgroundLoadingPriority);
        // By the end, GameInfo.IS_INTEL_CPU also reads true.
        Assert.True(GameInfo.IS_INTEL_CPU);
    }
}
