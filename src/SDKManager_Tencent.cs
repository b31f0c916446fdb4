/*
 * Connects the game to a native Android layer and to MSDK relation endpoints for QQ and Wx
 * accounts. Native code is reached through Call, which invokes a named method on the current
 * activity, and string payloads come back through public methods such as SetToken, SetUserInfo and
 * MidasPayCallBack. After SetToken stores the login fields, FetchTxData starts a coroutine that
 * signs a URL, posts JSON and hands parsed records to TencentUserManager. Type is the shared state
 * that picks the QQ or Wx branch. It is Count until a token arrives and again after LoginOut.
 * Awake publishes the static instance, which must exist before anything uses it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
public class SDKManager_Tencent : MonoBehaviour {

	/// <summary>
	/// The QQ app id and key go into most MSDK requests: the key only into the MD5 signature, the
	/// id into the query string and body.
	/// </summary>
	private const string qqAppId = "YOUR_QQ_APP_ID";
	private const string qqAppKey = "YOUR_QQ_APP_KEY";

	private const string wxAppId = "YOUR_WX_APP_ID";
	private const string wxAppKey = "YOUR_WX_APP_KEY";

	private const string msdkKey = "YOUR_MSDK_KEY";
	private const string offerId = "YOUR_QQ_APP_ID";

	/// <summary>
	/// Assigned in Awake; the coroutines that log through instance.Debug need it set before they
	/// run.
	/// </summary>
	public static SDKManager_Tencent instance = null;
	
	/// <summary>
	/// Null until SetToken succeeds and empty after LoginOut, so callers checking for a login
	/// should test with string.IsNullOrEmpty.
	/// </summary>
	public string Token { get; private set; } //游戏段要判断用户是否登陆的TokenQQ
	public string OpenId { get; private set; }
	//MSDK支付Token
	public string PayToken { get; private set; }
	public string Pf { get; private set; }
	public string Pf_Key { get; private set; }
	public string ChannelId { get; private set; }
	public string RegisterChannelId { get; private set; }
	public string Version { get; private set; }
	public string SystemHardware { get; private set; }
	public int TelecomOper { get; private set; }
	public string NetWork { get; private set; }
	/// <summary>
	/// Count doubles as the "not logged in" marker; Share refuses to run while Type is Count.
	/// </summary>
	public LoginTpye Type { get ; private set; } //游戏段用来判断是微信 手Q 还是游客登陆
	public string NickName { get ; private set;}

	//IOS登陆使用

	public enum IosLoginType
	{
		/// <summary>
		/// Guest is pinned to 5, so the values are NONE=0, WeiXin=1, QQ=2 and Guest=5, with no
		/// members for 3 or 4.
		/// </summary>
		NONE,
		WeiXin,
		QQ,
		Guest = 5,
	}

	
	/// <summary>
	/// SetToken casts the payload's integer straight to this enum: 0 gives QQ, 1 gives Wx, 2 gives
	/// Count, and any other integer gives an unnamed value that matches no branch in this class.
	/// </summary>
	public enum LoginTpye
	{
		QQ,
		Wx,
		
		Count,
	}

	/// <summary>
	/// PlayerPrefs key holding the last number used to name saved QQ share images, so numbering
	/// carries on between sessions.
	/// </summary>
	private const string QQ_Photo_Key = "QQPhotoKey";
	private const string Wx_Photo_Key = "WxPhotoKey";


	/// <summary>
	/// Each LoginQQ or LoginWx call replaces this; SetToken invokes it once for every payload that
	/// decodes to a table.
	/// </summary>
	public Action LoginSuccessCallback; //登陆成功回调
	public Action<string> QueryInfoCallback; //查询信息回调

	/// <summary>
	/// Pay stores cardId here with an unchecked cast, so a negative id such as -1 becomes
	/// 4294967295.
	/// </summary>
	private  uint _payCardId = 0;

	/// <summary>
	/// Type is reset before instance is published, so nothing can see a stale login state through
	/// the new instance. A second instance overwrites instance, and DontDestroyOnLoad keeps this
	/// object alive across scene loads.
	/// </summary>
	private void Awake()
	{
		Type = LoginTpye.Count;
		instance = this;
		
		
		DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// Only stores the callback; the login result arrives later through SetToken, which is what
	/// calls it.
	/// </summary>
	public void LoginQQ(Action callback )
	{
		LoginSuccessCallback = callback;
	}
	
	public void LoginWx(Action callback)
	{
		LoginSuccessCallback = callback;	
	}
	
	
	
	public void QueryGameFriends()
	{
		switch(Type)
		{
			case LoginTpye.QQ:
				break;
			case LoginTpye.Wx:
				break;
		}
	}
	
	/// <summary>
	/// Clears only Token, OpenId and Type. PayToken, Pf, Pf_Key, NickName and LoginSuccessCallback
	/// keep their old values until the next SetToken or LoginQQ/LoginWx.
	/// </summary>
	public void LoginOut()
	{
		Token = string.Empty;
		OpenId = string.Empty;
		Type = LoginTpye.Count;
		
	}
	
	public void ShowError(string content)
	{
		ComponentSingleton<MSGBoxUI>.Ins.CreateMsgBox(MSGBoxUI.MSGTYPE.ONLY_OK,content);
	}
	
	
	
	/// <summary>
	/// A null or empty payload, or JSON that does not decode to a Hashtable, leaves every field
	/// unchanged. Missing string keys become null through the as casts.
	/// </summary>
	public void SetToken(string str)
	{
		if(str == null || str == string.Empty)
		{
			return ;
		}
		
		var resultHT = React.JsonSerializer.Decode(str) as System.Collections.Hashtable;
		if(resultHT != null)
		{
			Token = resultHT["Token"] as string;
			OpenId = resultHT["OpenId"] as string;
			PayToken = resultHT["PayToken"] as string;
			Pf = resultHT["Pf"] as string;
			Pf_Key = resultHT["Pf_Key"] as string;
			// Convert.ToInt32 returns 0 for a missing (null) value, so a payload without Type is
			// treated as a QQ login.
			Type = (LoginTpye)Convert.ToInt32(resultHT["Type"]);
			// The callback runs before FetchTxData, so it sees the new Token, OpenId and Type
			// before any relation request starts.
			if(LoginSuccessCallback != null)
			{
				LoginSuccessCallback();
			}

			FetchTxData();
			
			if (Logger.ms_bEnabled)
				Logger.Log("[SDKManager setToken] platformType:"+GameInfo.Instance().PlatformType.ToString());
			if (Logger.ms_bEnabled)
				Logger.Log("[SDKManager setToken] type:"+Type.ToString());
		}
	}

	/// <summary>
	/// Only NickName is kept from the payload. It is passed to QueryInfoCallback when one is set,
	/// and null or empty input is ignored.
	/// </summary>
	public void SetUserInfo(string content)
	{
		if(content == null || content == string.Empty)
		{
			return;
		}
		
		var result = React.JsonSerializer.Decode(content) as System.Collections.Hashtable;
		if(result != null)
		{
			string userNick = result["NickName"] as string;
			string userOpenId = result["OpenId"] as string;
			NickName = userNick;
			
			if(QueryInfoCallback != null)
			{
				QueryInfoCallback(NickName);
			}
		}
	}
	
	
	/// <summary>
	/// Returns silently unless the token, URL and friend list are all non-empty. The result is not
	/// returned; it reaches TencentUserManager when the coroutine finishes.
	/// </summary>
	public void StartQuery(ulong roleId,string gameToken,string url ,List<string> allOpenIds)
	{
		if(string.IsNullOrEmpty(gameToken) || string.IsNullOrEmpty(url) || allOpenIds == null || allOpenIds.Count == 0)
		{
			return ;
		}
		GetAllFriendInfoReq request = new GetAllFriendInfoReq();
		request.cmd = 3;
		request.token = gameToken;
		// Any Type other than QQ, including Count, is sent as isQQ = false.
		request.isQQ = (Type == LoginTpye.QQ);
		request.isIos = false;
		request.selfPlayerUID = roleId;
		request.selfOpenID = OpenId;
		request.allOpenID = allOpenIds;
		StartCoroutine(RequestUserGameInfo(request, url));	
	}
	
	/// <summary>
	/// Posts a form whose content field holds the request as JSON. It then parses friendInfo and
	/// starList into TencentUserManager. Numeric fields are read through ToString and Parse, so a
	/// missing key throws NullReferenceException and a non-numeric value throws FormatException.
	/// Either exception ends the coroutine before any data is handed over.
	/// </summary>
	private IEnumerator RequestUserGameInfo(GetAllFriendInfoReq request, string url)
	{
		WWWForm form = new WWWForm();
		Hashtable ht = new Hashtable();
		ht.Add("cmd", request.cmd);
		ht.Add("token", request.token);
		ht.Add("isQQ", request.isQQ);
		ht.Add("isIos", request.isIos);
		
		ht.Add("selfPlayerUID", request.selfPlayerUID);
		ht.Add("selfOpenID", request.selfOpenID);
		
		ht.Add("allOpenID", request.allOpenID);
		
		string content = React.JsonSerializer.Encode(ht);
		form.AddField("cmd", request.cmd);
		form.AddField("content", content);
		WWW www = new WWW(url, form);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			instance.Debug("返回WWW结果");
			instance.Debug("内容:"+www.text);
			var deht = React.JsonSerializer.Decode(www.text) as Hashtable;
			if(deht != null)
			{
				GetAllFriendInfoRes res = new GetAllFriendInfoRes();
				res.selfOpenID = deht["selfOpenID"] as string;
				ArrayList pdInfo = deht["friendInfo"] as ArrayList;
				if(pdInfo != null)
				{
					for(int idx = 0; idx < pdInfo.Count;idx++)
					{
						Hashtable info = pdInfo[idx] as Hashtable;

						if(info != null)
						{
							TencentUserGameData gf = new TencentUserGameData();
							
							gf.OpenId = info["OpenId"] as string;
							gf.RoleId = ulong.Parse( info["RoleId"].ToString() );
							gf.RoleName = info["RoleName"] as string ;
							gf.RoleLevel = ushort.Parse(info["RoleLevel"].ToString());
							gf.RoleJob = uint.Parse(info["RoleJob"].ToString());
							gf.RoleBattleNum = uint.Parse(info["RoleBattleNum"].ToString());
							gf.WeaponID = int.Parse(info["WeaponID"].ToString());
							gf.WeaponLevel = int.Parse(info["WeaponLevel"].ToString());
							gf.HeadID = int.Parse(info["HeadID"].ToString());
							gf.HeadLevel = int.Parse(info["HeadLevel"].ToString());
							gf.ClothID = int.Parse(info["ClothID"].ToString());
							gf.ClothLevel = int.Parse(info["ClothLevel"].ToString());
							gf.GlovesID = int.Parse(info["GlovesID"].ToString());
							gf.GlovesLevel = int.Parse(info["GlovesLevel"].ToString());
							gf.ShoesID = int.Parse(info["ShoesID"].ToString());
							gf.ShoesLevel = int.Parse(info["ShoesLevel"].ToString());
							
							// The list is created lazily, so friendInfo stays null when the reply
							// has no usable entries, and null is what SetTencentData then
							// receives.
							if(res.friendInfo == null)
							{
								res.friendInfo = new List<TencentUserGameData>();
							}
							res.friendInfo.Add(gf);
						}
						

					}
				}
				else
				{
					instance.Debug("friendInfo Is null");
				}
				
				ArrayList starList = deht["starList"] as ArrayList;
				if(starList != null)
				{
					for(int idx = 0; idx < starList.Count;idx++)
					{
						Hashtable info = starList[idx] as Hashtable;
						
						if(info != null)
						{
							PlayerStarStruct pInfo = new PlayerStarStruct();
							
							pInfo.friendOpenID = info["friendOpenID"] as string;
							pInfo.friendPlayerID = uint.Parse( info["friendPlayerID"].ToString() );
							pInfo.roleName = info["roleName"] as string ;
							pInfo.friendSentStarNum = uint.Parse(info["friendSentStarNum"].ToString());
							// A boxed bool prints as "True" or "False", and bool.Parse accepts
							// either case, so both JSON booleans and the strings "true"/"false"
							// parse.
							pInfo.alreadyRev = bool.Parse(info["alreadyRev"].ToString());

							
							if(res.starList == null)
							{
								res.starList = new List<PlayerStarStruct>();
							}
							res.starList.Add(pInfo);
						}
						
						
					}
				}
				else
				{
					instance.Debug("starList Is null");
				}
				
				instance.Debug("解析www.text结束");
				// Both calls run even when one list is null; the overload is chosen by the
				// argument's list type.
				TencentUserManager.Ins().SetTencentData(res.friendInfo,res.selfOpenID);
				TencentUserManager.Ins().SetTencentData(res.starList);
			}
		}
		else
		{
			instance.Debug("WWW请求失败:"+www.error);
		}
	}
	
	/// <summary>
	/// Unity maps the Android back button to KeyCode.Escape, so pressing back opens a confirm box
	/// whose OK action quits the app.
	/// </summary>
	private void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			Helper.ShowOpMsgWithOkAndCancel(1000016,Quit);
		}
	}
	
	
	private void Quit()
	{
		Application.Quit();
	}

	/// <summary>
	/// This method hides UnityEngine.Debug inside the class, which is why setLoadingPriorityLow
	/// writes UnityEngine.Debug.Log in full. Messages reach the native side only while
	/// Logger.ms_bEnabled is true.
	/// </summary>
	public void Debug(string text)
	{
		if (Logger.ms_bEnabled)
			Call("Debug",text);
	}
	
	/// <summary>
	/// Looks up UnityPlayer.currentActivity through JNI and calls the named Java method with one
	/// string argument. Both wrappers are disposed by the using blocks after the call.
	/// </summary>
	private void Call(string function,string parameter){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call(function,parameter);
			}
		}
	}
	
	//对openID做MD5验证生成校验码
	private string GetMSDKSig (string appkey, ref int timestamp) {
		// The timestamp goes back through ref so the URL carries exactly the seconds value that
		// was signed. The cast to int drops the fraction, for example 60.7 becomes 60.
		timestamp = (int) DateTimeToUTC (DateTime.Now);
		return MD5Encrypt (appkey, timestamp.ToString ());
	}
 
	//转化UTC时间戳
	public double DateTimeToUTC (DateTime tem) {
		// The epoch is shifted into local time so that subtracting it from a local time such as
		// DateTime.Now gives seconds since the Unix epoch. For example, one minute after the epoch
		// in UTC the result is 60.
		DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime (new DateTime (1970, 1, 1, 0, 0, 0));
		return (tem - startTime).TotalSeconds;
	}
 
	//对openId进行MD5哈希运算验证
	public string MD5Encrypt (string pToEncrypt, string eKey) {
		// The key and eKey are joined before hashing, so the result is MD5(appkey + timestamp) in
		// UTF-8.
		pToEncrypt = pToEncrypt + eKey;
		System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider ();
		byte[] inputBytes;
		byte[] outputBytes;
		inputBytes = System.Text.Encoding.UTF8.GetBytes (pToEncrypt);
		outputBytes = md5.ComputeHash (inputBytes);
		string sMD5 = string.Empty;
		for (int i = 0; i < outputBytes.Length; i = i + 1) {
			// Convert.ToString gives lowercase hex without leading zeros, so each byte is padded
			// to two characters: 0x0A becomes "0a". The 16 bytes therefore always give 32
			// characters, and the final PadLeft never changes the result.
			sMD5 = sMD5 + Convert.ToString (outputBytes[i], 16).PadLeft (2, '0');
		}
		sMD5 = sMD5.PadLeft (32, '0');
		return sMD5;
	}
 
	/// <summary>
	/// Plain concatenation: the root, a path that begins and ends with '/', then the query string
	/// that starts with '?'.
	/// </summary>
	private string GetMSDKUrl (string sysInfo, string uri) {
		return MSDK_Url_Root + sysInfo + uri;
	}
 
	/// <summary>
	/// appToken plays no part in the result. msdkExtInfo is appended only when non-empty. For
	/// example, timestamp 100, appid "a", sig "s" and openid "o" give
	/// "?timestamp=100&amp;appid=a&amp;sig=s&amp;openid=o&amp;encode=1". Values are inserted as
	/// they are, without URL escaping.
	/// </summary>
	private string MSDKGetURI (string appid, string openid, int timestamp, string sig, string msdkExtInfo, string appToken) {
		string uri = string.Empty;
 
		if (string.IsNullOrEmpty(msdkExtInfo))
		{
			uri = "?timestamp=" + timestamp + "&appid=" + appid + "&sig=" + sig + "&openid=" + openid + "&encode=" + msdk_encode;
		}
		else
		{
			uri = "?timestamp=" + timestamp + "&appid=" + appid + "&sig=" + sig + "&openid=" + openid + "&encode=" + msdk_encode + "&msdkExtInfo=" + msdkExtInfo;
		}
		return uri;
	}

	/// <summary>
	/// Does nothing while Type is Count, so calling it before a login is harmless.
	/// </summary>
	public void FetchTxData()
	{
		if(Type == LoginTpye.QQ)
		{
			//1.首先拉去QQ好友列表数据
			StartCoroutine(FetchRelationQQFriends(qqAppId,qqAppKey,OpenId,Token,Pf));
		}
		else if(Type == LoginTpye.Wx)
		{
			//1.首先拉去Wx好友列表数据
			StartCoroutine(RequestRelationWeiXinFriends(qqAppId,qqAppKey,OpenId,Token));
			
		}
	}

	/// <summary>
	/// Unlike FetchTxData, this does not check Type. It skips a null or empty list and sends a
	/// fixed pf value instead of the stored Pf.
	/// </summary>
	public void FetchQQVipData(List<string> friendsOpenId)
	{
		if(friendsOpenId != null && friendsOpenId.Count > 0)
		{
			StartCoroutine(FetchQQVipFriends(qqAppId,qqAppKey,OpenId,Token,"openmobile_android",friendsOpenId));
		}

	}
	
	/// <summary>
	/// Signs the URL, then posts the JSON body as raw UTF-8 bytes. Passing a byte array makes WWW
	/// send a POST. Friends are handed to TencentUserManager only when at least one entry parsed. A
	/// network error or an empty reply leaves the manager's data as it was.
	/// </summary>
	private IEnumerator FetchRelationQQFriends(string appid,string appkey,string openid,string accessToken,string pf)
	{
		int timestamp = 0;  
		string sig = GetMSDKSig(appkey, ref timestamp);
		string uri = MSDKGetURI(appid, openid, timestamp, sig, null, accessToken);
		string url = GetMSDKUrl(relationQQFriends_Detail, uri);
		Hashtable ht = new Hashtable();
		ht.Add("appid", appid);
		ht.Add("accessToken", accessToken);
		ht.Add("openid", openid);
		ht.Add("flag", 2);
		ht.Add("nonick", 0);
		ht.Add("nogender",0);
		ht.Add("nofigure",0);
		ht.Add("pf", pf);

		string content = React.JsonSerializer.Encode(ht);
		byte[] bts = System.Text.Encoding.UTF8.GetBytes(content);
		WWW www = new WWW(url, bts);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			Debug("请求同玩QQ好友的信息:"+www.text);
			List<RelationQQFriendsDetailRes_PlayerInfo> TempQQFriends = null;
			var deht = React.JsonSerializer.Decode(www.text) as Hashtable;
			
			if(deht != null)
			{
				Debug("返回码:"+deht["ret"]);
				Debug("msg:"+deht["msg"]);
				Debug("is_lost:"+deht["is_lost"]);
				ArrayList lists = deht["lists"] as ArrayList;
				if(lists != null)
				{
					for(int idx = 0; idx < lists.Count;idx++)
					{
						Hashtable info = lists[idx] as Hashtable;
						
						if(info != null)
						{
							string userOpenId = info["openid"] as string;
							string userNickName = info["nickName"] as string;
							string userGender = info["gender"] as string; //男:nan;女:nv
							string userPic = info["figureurl_qq"] as string;
							// The size suffix is appended with no separator, unlike the Wx paths
							// that append "/46". A null URL becomes just "40", because string
							// concatenation treats null as empty.
							userPic += "40";
							
							RelationQQFriendsDetailRes_PlayerInfo addInfo = new RelationQQFriendsDetailRes_PlayerInfo();
							addInfo.openid = userOpenId;
							addInfo.nickName = userNickName;
							addInfo.gender = userGender;
							addInfo.figureurl_qq = userPic;
							
							if(TempQQFriends == null)
							{
								TempQQFriends = new List<RelationQQFriendsDetailRes_PlayerInfo>();
							}
							TempQQFriends.Add(addInfo);
							
							Debug("---------------");
							Debug("openid:"+userOpenId+";nickName:"+userNickName+";gender:"+userGender+";Pic:"+userPic);
						}
					}
				}
			}
			
			if(TempQQFriends != null)
			{
				TencentUserManager.Ins().SetTencentData(TempQQFriends);

			}
		}
		else
		{
			Debug("查询QQ数据失败:"+www.error);
		}
	}

	/// <summary>
	/// Same signing and posting steps as the QQ friend request. The body lists the friends'
	/// openids, and each reply entry becomes one VIP record.
	/// </summary>
	private IEnumerator FetchQQVipFriends(string appid,string appkey,string openid,string accessToken,string pf,List<string> friendsOpenId)
	{
		int timestamp = 0;  
		string sig = GetMSDKSig(appkey, ref timestamp);
		string uri = MSDKGetURI(appid, openid, timestamp, sig, null, accessToken);
		string url = GetMSDKUrl(relationQQVIP_Detail, uri);
		Hashtable ht = new Hashtable();
		ht.Add("appid", appid);
		ht.Add("openid", openid);
		ht.Add("accessToken", accessToken);
		ht.Add("flags","qq_vip");
		ht.Add("fopenids",friendsOpenId);
		ht.Add("userip","127.0.0.1");
		ht.Add("pf", pf);

		string content = React.JsonSerializer.Encode(ht);
		byte[] bts = System.Text.Encoding.UTF8.GetBytes(content);

		// The body is already encoded here, so this loop only logs; changing the list now would
		// not change the request.
		for(int idx = 0; idx < friendsOpenId.Count;idx++)
		{
			Debug("请求VIP Openid:"+friendsOpenId[idx]);
		}

		WWW www = new WWW(url, bts);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			Debug("请求同玩QQ好友的VIP信息:"+www.text);
			List<GetQQFriends_VIPDetailInfo> vipInfo = null;
			var deht = React.JsonSerializer.Decode(www.text) as Hashtable;
			
			if(deht != null)
			{
				Debug("返回码:"+deht["ret"]);
				Debug("msg:"+deht["msg"]);
				Debug("is_lost:"+deht["is_lost"]);
				ArrayList lists = deht["lists"] as ArrayList;
				if(lists != null)
				{
					for(int idx = 0; idx < lists.Count;idx++)
					{
						Hashtable info = lists[idx] as Hashtable;
						
						if(info != null)
						{
							string userOpenId = info["openid"] as string;
							// A missing is_qq_vip key throws and ends the coroutine, so none of
							// the records parsed so far are handed over.
							int userIsVip = int.Parse(info["is_qq_vip"].ToString());
							int userVipLv = 0;
							// The level is read only for VIP users. For example, is_qq_vip 0
							// stores level 0 even if the reply carries a qq_vip_level value.
							if(userIsVip == 1)
							{
								userVipLv = int.Parse(info["qq_vip_level"].ToString());
							}
							int userIsYearVip = int.Parse(info["is_qq_year_vip"].ToString());

							GetQQFriends_VIPDetailInfo addInfo = new GetQQFriends_VIPDetailInfo();
							addInfo.openid = userOpenId;
							addInfo.is_qq_vip = userIsVip;
							addInfo.qq_vip_level = userVipLv;
							addInfo.is_qq_year_vip = userIsYearVip;
							
							if(vipInfo == null)
							{
								vipInfo = new List<GetQQFriends_VIPDetailInfo>();
							}
							vipInfo.Add(addInfo);
							
							Debug("---------------");
							Debug("openid:"+userOpenId+";is_qq_vip:"+userIsVip+";qq_vip_level:"+userVipLv+";is_qq_year_vip:"+userIsYearVip);
						}
					}
				}
			}

			if(vipInfo != null)
			{
				TencentUserManager.Ins().SetTencentData(vipInfo);
			}
		}
		else
		{
			Debug("查询QQ VIP数据失败:"+www.error);
		}
	}


	/// <summary>
	/// Signs with the same app id and key as the QQ path, but posts only openid and accessToken.
	/// Parsed Wx profiles go to TencentUserManager only when at least one entry was read.
	/// </summary>
	private IEnumerator RequestRelationWeiXinFriends(string appid,string appkey,string openid,string accessToken)
	{
		int timestamp = 0;  
		string sig = GetMSDKSig(appkey, ref timestamp);
		string uri = MSDKGetURI(appid, openid, timestamp, sig, null, accessToken);
		string url = GetMSDKUrl(relationWeiXinFriends_Detail, uri);

		Hashtable ht = new Hashtable();
		ht.Add("openid", openid);
		ht.Add("accessToken", accessToken);

		string content = React.JsonSerializer.Encode(ht);
		byte[] bts = System.Text.Encoding.UTF8.GetBytes(content);
		WWW www = new WWW(url, bts);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			Debug("请求同玩Wx好友的VIP信息:"+www.text);
			List<RelationWeinXinFriendsDetailRes_PlayerInfo> wxUserInfo = null;

			var deht = React.JsonSerializer.Decode(www.text) as Hashtable;
			if(deht != null)
			{
				Debug("返回码:"+deht["ret"]);
				Debug("msg:"+deht["msg"]);
				ArrayList lists = deht["lists"] as ArrayList;
				if(lists != null)
				{
					for(int idx = 0; idx < lists.Count;idx++)
					{
						Hashtable info = lists[idx] as Hashtable;
						
						if(info != null)
						{
							string userOpenId = info["openid"] as string;
							int userSex = int.Parse(info["sex"].ToString());
							string userProvice = info["provice"] as string;
							string userCity = info["city"] as string;
							string userPicture = info["picture"] as string;	
							// "/46" is appended even when picture is missing, which leaves the
							// stored URL as just "/46".
							userPicture += "/46";

							RelationWeinXinFriendsDetailRes_PlayerInfo addInfo = new RelationWeinXinFriendsDetailRes_PlayerInfo();
							addInfo.openid = userOpenId;
							addInfo.sex = userSex;
							addInfo.provice = userProvice;
							addInfo.city = userCity;
							addInfo.picture = userPicture;
							
							if(wxUserInfo == null)
							{
								wxUserInfo = new List<RelationWeinXinFriendsDetailRes_PlayerInfo>();
							}
							wxUserInfo.Add(addInfo);
							
							Debug("---------------");
							Debug("openid:"+userOpenId+";sex:"+userSex+";provice:"+userProvice);
						}
					}
				}
			}

			if(wxUserInfo != null)
			{
				TencentUserManager.Ins().SetTencentData(wxUserInfo);
			}
		}
		else
		{
			Debug("查询WX数据失败:"+www.error);
		}
	}

	/// <summary>
	/// Routes by Type; while Type is Count no request is made and TencentUserManager gets no end
	/// signal.
	/// </summary>
	public void GetStrangerIconUrl(List<string> strangerOpenId)
	{
		//2、要emit事件，发送陌生人的openid，通过openid拉取头像
		if(Type == LoginTpye.QQ)
		{
			StartCoroutine(EGetStrangerIconUrl_QQ(strangerOpenId,qqAppId,qqAppKey,OpenId,Token,Pf));
		}
		else if(Type == LoginTpye.Wx)
		{
			StartCoroutine(EGetStrangerIconUrl_Wx(strangerOpenId,qqAppId,qqAppKey,OpenId,Token,Pf));
		}
	}

	/// <summary>
	/// Each stranger's icon is stored as it is parsed, then SetStrangerIconUrlEnd runs once after
	/// the loop. The end call is skipped on a network error or when the reply has no lists array,
	/// so waiting code should not count on it.
	/// </summary>
	private IEnumerator EGetStrangerIconUrl_QQ(List<string> strangerOpenId,string appid,string appkey,string openid,string accessToken,string pf)
	{
		int timestamp = 0;  
		string sig = GetMSDKSig(appkey, ref timestamp);
		string uri = MSDKGetURI(appid, openid, timestamp, sig, null, accessToken);
		string url = GetMSDKUrl(strangerInfo_Detail_QQ, uri);
		Hashtable ht = new Hashtable();
		ht.Add("appid", appid);
		ht.Add("accessToken", accessToken);
		ht.Add("openid", openid);
		ht.Add("vcopenid",strangerOpenId);
		
		string content = React.JsonSerializer.Encode(ht);
		byte[] bts = System.Text.Encoding.UTF8.GetBytes(content);
		WWW www = new WWW(url, bts);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			Debug("请求QQ陌生人的信息:"+www.text);
			var deht = React.JsonSerializer.Decode(www.text) as Hashtable;
			
			if(deht != null)
			{
				Debug("返回码:"+deht["ret"]);
				Debug("msg:"+deht["msg"]);
				Debug("is_lost:"+deht["is_lost"]);
				ArrayList lists = deht["lists"] as ArrayList;
				if(lists != null)
				{
					for(int idx = 0; idx < lists.Count;idx++)
					{
						Hashtable info = lists[idx] as Hashtable;
						
						if(info != null)
						{
							string userOpenId = info["openid"] as string;
							// QQ replies already carry a sized picture field, so no suffix is
							// appended here, unlike the Wx version.
							string iconUrl = info["qqpicture40"] as string;
		

							Debug("---------------");
							Debug("QQ陌生人头像:"+userOpenId+";"+iconUrl);
							TencentUserManager.Ins().SetStrangerIconUrl(userOpenId,iconUrl);
						}
					}

					TencentUserManager.Ins().SetStrangerIconUrlEnd();
				}
			}
		}
		else
		{
			Debug("查询QQ陌生人头像数据失败:"+www.error);
		}
	}

	/// <summary>
	/// Mirrors the QQ version, but the body holds only the token and the openid list, and each
	/// picture URL gets "/46" before it is stored.
	/// </summary>
	private IEnumerator EGetStrangerIconUrl_Wx(List<string> strangerOpenId,string appid,string appkey,string openid,string accessToken,string pf)
	{
		int timestamp = 0;  
		string sig = GetMSDKSig(appkey, ref timestamp);
		string uri = MSDKGetURI(appid, openid, timestamp, sig, null, accessToken);
		string url = GetMSDKUrl(strangerInfo_Detail_Wx, uri);
		Hashtable ht = new Hashtable();
		ht.Add("accessToken", accessToken);
		ht.Add("openids", strangerOpenId);
		
		string content = React.JsonSerializer.Encode(ht);
		byte[] bts = System.Text.Encoding.UTF8.GetBytes(content);
		WWW www = new WWW(url, bts);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			Debug("请求Wx陌生人的信息:"+www.text);
			var deht = React.JsonSerializer.Decode(www.text) as Hashtable;
			
			if(deht != null)
			{
				Debug("返回码:"+deht["ret"]);
				Debug("msg:"+deht["msg"]);
				ArrayList lists = deht["lists"] as ArrayList;
				if(lists != null)
				{
					for(int idx = 0; idx < lists.Count;idx++)
					{
						Hashtable info = lists[idx] as Hashtable;
						
						if(info != null)
						{
							string userOpenId = info["openid"] as string;
							string iconUrl = info["picture"] as string;
							iconUrl += "/46";
							
							Debug("---------------");
							Debug("Wx陌生人头像:"+userOpenId+";"+iconUrl);
							TencentUserManager.Ins().SetStrangerIconUrl(userOpenId,iconUrl);
						}
					}
					
					TencentUserManager.Ins().SetStrangerIconUrlEnd();
				}
			}
		}
		else
		{
			Debug("查询Wx陌生人头像数据失败:"+www.error);
		}
	}

	/// <summary>
	/// Paths below are joined to this root by GetMSDKUrl. Each one begins and ends with '/' so the
	/// query string can follow directly.
	/// </summary>
	private const string MSDK_Url_Root = "http://msdk.qq.com";
	private int msdk_encode = 1;
	private string relationQQFriends_Detail = "/relation/qqfriends_detail/";
	private string relationQQVIP_Detail = "/relation/qqfriends_vip/";
	private string relationWeiXinFriends_Detail = "/relation/wxfriends_profile/";
	private string strangerInfo_Detail_QQ = "/relation/qqstrange_profile/";
	private string strangerInfo_Detail_Wx = "/relation/wxprofile/";


	/// <summary>
	/// 支付
	/// </summary>
	/// <param name="cardId"></param>
	/// <param name="zoneId"></param>
	/// <param name="roleName"></param>
	/// <param name="saveValue"></param>
	/// <param name="isCanChange"></param>
	/// <param name="drmInfo"></param>
	/// <param name="discoutId"></param>
	/// <param name="channel"> 1:移动官方支付 2:移动游戏基地直购 3:手Q代金劵 4:微信官方支付</param>
	public void Pay(int cardId,string zoneId,string roleName,string saveValue,bool isCanChange = false,string drmInfo = "",string discoutId = "",int channel = 0)
	{
		// Null strings are replaced with empty ones so the JSON carries "" rather than null. The
		// table is then sent to the native GamePay method; nothing is returned here.
		if(zoneId == null)
		{
			zoneId = string.Empty;
		}
		if(roleName == null)
		{
			roleName = string.Empty;
		}
		if(saveValue == null)
		{
			saveValue = string.Empty;
		}

		_payCardId = (uint)cardId;

		Hashtable ht = new Hashtable();
		ht.Add("zoneId",zoneId);
		ht.Add("roleName",roleName);
		ht.Add("saveValue",saveValue);
		ht.Add("isCanChange",false);
		ht.Add("drmInfo",drmInfo);
		ht.Add("discoutId",discoutId);
		ht.Add("channel",channel);
		
		
		string content = React.JsonSerializer.Encode(ht);
		Call("GamePay", content);
	}

	//支付回调
	/// <summary>
	/// 支付回调
	/// </summary>
	/// <param name="payState">支付提示,0：支付成功 1：支付失败 2：支付取消</param>
	public void MidasPayCallBack(string payState) {
		// The balance refresh request is sent before payState is parsed, so it goes out for every
		// callback. A non-numeric payState then throws after the request has been sent.
		if (Logger.ms_bEnabled)
			Logger.Log("MidasPayCallBack(string payState)");

        NetworkProxy.SendCGRefreshBalanceReq("0", 0, 0, "MidasPay");
		switch(int.Parse(payState))
		{
			case 0:
			{
				break;
			}
			case 1:
			{

				break;
			}
			case 2:
			{

				break;
			}
		}
	}
	
    public void LaunchNet(string blockId, string roleName, string drmInfo)
    {
       Hashtable ht = new Hashtable();
       ht.Add("drmInfo","junge");
       ht.Add("zoneId","1");
       ht.Add("roleName","asdasd");
       
       string content = React.JsonSerializer.Encode(ht);
       Call("GetMp", content);
        
    }
	
	//短代支付回调
	public void MidasMpFinish(string resultinfo)
	{
	}


	/// <summary>
	/// Refuses empty arguments and any call made while not logged in. Otherwise content is
	/// forwarded unchanged to the named native method.
	/// </summary>
	public void Share(string functionName,string content)
	{
		if(string.IsNullOrEmpty(functionName) ||  string.IsNullOrEmpty(content) || Type == LoginTpye.Count)
		{
			Debug("返回了");
			return;
		}

		Debug("开始调用");
		Call(functionName,content);
	}

	private const string shareQQ = "/share/qq/";

	//分享给已经玩过的好友接口
	public void ShareTo(List<string> fris)
	{
		// QQ posts to the MSDK share path with an MD5 signature. Wx posts a form to a separate
		// server, using the player's role id.
		if(Type == LoginTpye.QQ)
		{
			StartCoroutine(EShareToQQ(qqAppKey,qqAppId,OpenId,Token,fris));
		}
		
		else if(Type == LoginTpye.Wx)
		{
			StartCoroutine(EShareToWeixin(wxAppKey,wxAppId,OpenId,Token,fris,MyPlayerInfo.Instance().RoleID,"http://203.0.113.10:9090"));
		}

	}

	private IEnumerator EShareToQQ(string appkey,string appid,string openid,string accessToken,List<string> fris)
	{
		int timestamp = 0;  
		string sig = GetMSDKSig(appkey, ref timestamp);
		string uri = MSDKGetURI(appid, openid, timestamp, sig, null, accessToken);
		string url = GetMSDKUrl(shareQQ, uri);
		
		List<Hashtable> list = new List<Hashtable>();
		// Each friend openid is wrapped in its own table with type 0. A null list throws inside
		// the coroutine before any request is made.
		for(int idx = 0; idx < fris.Count ;idx ++)
		{
			Hashtable fht = new Hashtable();
			fht.Add("openid",fris[idx]);
			fht.Add("type",0);
			
			list.Add(fht);
		}
		Hashtable ht = new Hashtable();
		ht.Add("act",0);
		ht.Add("oauth_consumer_key",appid);
		ht.Add("dst",1001);
		ht.Add("flag",1);
		ht.Add("image_url","http://www.baidu.com");
		ht.Add("openid",openid);
		ht.Add("access_token",accessToken);
		ht.Add("src",0);
		ht.Add("summary","summary");
		ht.Add("target_url","http://www.baidu.com");
		ht.Add("title","title");
		ht.Add("fopenids",list);
		ht.Add("previewText","我在刀锋");
		ht.Add("game_tag","TELL");
		
		string content = React.JsonSerializer.Encode(ht);
		byte[] bts = System.Text.Encoding.UTF8.GetBytes(content);
		WWW www = new WWW(url, bts);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			var deht = React.JsonSerializer.Decode(www.text) as Hashtable;
			
			if(deht != null)
			{
				Debug("分享给好友返回码:" + deht["ret"]);
				Debug("msg:" + deht["msg"]);

			}
		}
	}

	//微信分享给好友
	private IEnumerator EShareToWeixin(string appkey,string appid,string openid,string token,List<string> fris,ulong roleId,string url)
	{
		// The table is sent as the content form field, next to a plain cmd field, the same layout
		// RequestUserGameInfo uses.
		WWWForm form = new WWWForm();
		Hashtable ht = new Hashtable();
		ht.Add("cmd", 9);
		
		ht.Add("token", token);
		
		ht.Add("selfPlayerUID", roleId);
		
		ht.Add("openid", openid);
		
		// Only the first friend is sent; an empty list throws ArgumentOutOfRangeException here,
		// and the coroutine ends without a request.
		ht.Add("fopenid", fris[0]);
		
		ht.Add("title","标题");
		ht.Add("filename","分享");
		
		ht.Add("appid",appid);
		ht.Add("appkey",appkey);
		ht.Add("description","描述");
		ht.Add("media_tag_name","SHARE");
		
		string content = React.JsonSerializer.Encode(ht);
		
		form.AddField("cmd", 9);
		
		form.AddField("content", content);
		
		WWW www = new WWW(url, form);
		yield return www;
		
		if(string.IsNullOrEmpty(www.error))
		{
			
			Debug("EShareToWeixin text:"+www.text);
		}
		
	}

	//----------分享图片---------

	public void ShareQQPhoto(string functionName,TencentQQPhotoMsgConfig cfg)
	{
		// A null URL is rejected, but an empty one passes and only fails later, when the download
		// reports an error.
		if(string.IsNullOrEmpty(functionName) || cfg == null || cfg.imgNetUrl == null)
		{
			return ;
		}
		
		StartCoroutine(E_ShareQQPhoto(functionName,cfg));
	}

	public void ShareWxPhoto(string functionName,TencentWxPhotoMsgConfig cfg)
	{
		if(string.IsNullOrEmpty(functionName) || cfg == null || cfg.imgNetUrl == null)
		{
			return ;
		}
		
		StartCoroutine(E_ShareWxPhoto(functionName,cfg));
	}

	/// <summary>
	/// Downloads the image, re-encodes it as JPG, saves it under a new numbered name and passes the
	/// local path to Share. A download error ends the coroutine silently.
	/// </summary>
	private IEnumerator E_ShareQQPhoto(string functionName,TencentQQPhotoMsgConfig cfg)
	{
		string url = cfg.imgNetUrl;
		WWW www = new WWW(url);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			byte[] bts = www.texture.EncodeToJPG();
			
			int idx = PlayerPrefs.GetInt(QQ_Photo_Key,-1);
			
			// -1 means the key has never been set. The first share saves QQPhoto1.jpg, the next
			// QQPhoto2.jpg, and so on, so one share never overwrites another's file.
			if(idx == -1)
			{
				idx = 1;
				PlayerPrefs.SetInt(QQ_Photo_Key,idx);
			}
			else
			{
				idx ++;
				PlayerPrefs.SetInt(QQ_Photo_Key,idx);
			}
			
			string path =  string.Format(Application.persistentDataPath+"/QQPhoto{0}.jpg",idx);
			
			File.WriteAllBytes(path,bts);
			
			// The existence check runs after writing. If the file is missing, the share is dropped
			// and the config keeps its old imgLocalPath.
			FileInfo fi = new FileInfo(path);
			if(!fi.Exists)
			{
				instance.Debug("分享不存在Error");
				
				yield break;
			}
			else
			{
				instance.Debug("存在图片");
				
				cfg.imgLocalPath = path;

				string content = TencentUserManager.Ins().MakeStringToJson(cfg);
				
				Share(functionName,content);
			}
		}
	}
	
	/// <summary>
	/// Unlike the QQ version, this always writes the same WxPhoto.jpg, so each share replaces the
	/// previous image before the native side reads it.
	/// </summary>
	private IEnumerator E_ShareWxPhoto(string functionName,TencentWxPhotoMsgConfig cfg)
	{
		string url = cfg.imgNetUrl;
		WWW www = new WWW(url);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			byte[] bts = www.texture.EncodeToJPG();
			
			string path =  Application.persistentDataPath+"/WxPhoto.jpg";
			
			File.WriteAllBytes(path,bts);
			
			FileInfo fi = new FileInfo(path);
			if(!fi.Exists)
			{
				instance.Debug("分享不存在Error");
				
				yield break;
			}
			else
			{
				instance.Debug("存在图片");
				
				cfg.imgLocalPath = path;
				
				string content = TencentUserManager.Ins().MakeStringToJson(cfg);
				
				Share(functionName,content);
			}
		}
	}

	public void reDownloadApk()
	{
		AssetBundleHelper.checkApkVersion();
	}
	
	/// <summary>
	/// The native download callbacks here pass their payload unchanged to the AssetBundleDownloader
	/// singleton.
	/// </summary>
	public void nativeDownloadFailed(string content){
		AssetBundleDownloader.Instance().nativeDownloadFailed(content);
	}
	
	public void nativeDownloadProgress(string content){
		AssetBundleDownloader.Instance().nativeDownloadProgress(content);
	}
	
	public void nativeDownloadComplete(string content){
		AssetBundleDownloader.Instance().nativeDownloadComplete(content);
	}
	
	/// <summary>
	/// The content argument is ignored. Lowering backgroundLoadingPriority makes Unity spend less
	/// time per frame on async loading, trading load speed for smoother frames.
	/// </summary>
	public void setLoadingPriorityLow(string content){
		
		UnityEngine.Debug.Log("setLoadingPriorityLow !!!");
		GameInfo.IS_INTEL_CPU = true;
		Application.backgroundLoadingPriority = ThreadPriority.Low;
	}
}
