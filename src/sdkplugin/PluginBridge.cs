/*
 * A static facade over two Java wrappers: a pay wrapper in _plugin, a user wrapper in _userplugin,
 * and a utility class looked up on each use. Most decisions depend on getOpType, the build's
 * edition string, which is compared against the EDITON_ constants to choose between the self SDK
 * wrappers and AnySDK for login, exit and pause handling. The static constructor fills both
 * wrappers only on Android, so on other platforms they stay null. Methods that check the platform
 * return defaults there, while the utility calls have no check.
 */
using UnityEngine;
using anysdk;
using System.Collections.Generic;
namespace sdkplugin
{
public class PluginBridge
{
    private static AndroidJavaObject _plugin;
    private static AndroidJavaObject _userplugin;
    // AnySDK
	public static string EDITON_ANYSDK="EDITON_ANYSDK";
	 // 咪咕
	public static string EDITON_COCO="EDITON_COCO";
	// 中国移动
	public static string EDITON_CMGC="EDITON_CMGC";
	// 电信
	public static string EDITON_EGAME="EDITON_EGAME";
	 // 电信
	public static string EDITON_EGAMEUSER="EDITON_EGAMEUSER";
	// 联通
	public static string EDITON_CU="EDITON_CU";
	// MM
	public static string EDITON_MM="EDITON_MM";
	// 百度
	public static string EDITON_BAIDU="EDITON_BAIDU";
	// UC
	public static string EDITON_UC="EDITON_UC";
	// UCPAY
	public static string EDITON_UCPAY="EDITON_UCPAY";
	
	//土豆
	public static string EDITON_TUDOU="EDITON_TUDOU";
	
		//wifi万能钥匙
	public static string EDITON_WIFI="EDITON_WIFI";
	
		//搜狐
	public static string EDITON_SOHU="EDITON_SOHU";
	// 渠道包
	public static string EDITON_NONE="EDITON_NONE";

    public enum SHARE_TYPE
    {
        WEIXIN , WEIXIN_FRIENDS
    }

    public enum SHARE_PAGE
    {
        ZHOU_PAGE, RI_PAGE, CHENJI_PAGE, UP_PAGE, CARD_PAGE, WORLD_PAGE, SELF_PAGE
    }

	 /// <summary>
	 /// Runs once before first use of the class. The using blocks dispose the class handles but
	 /// keep the instance objects they returned.
	 /// </summary>
	 static PluginBridge()
     {
        if (Application.platform == RuntimePlatform.Android) {
            //Get PluginWrapper instance
            using (AndroidJavaClass jclass = new AndroidJavaClass("com.lordato.pay.IAPWrapper")) {
				_plugin = jclass.CallStatic<AndroidJavaObject>("getInstance");
            }
			
			using (AndroidJavaClass jclass = new AndroidJavaClass("com.lordato.user.GameUserWrapper")) {
				_userplugin = jclass.CallStatic<AndroidJavaObject>("getInstance");
            }
        }
     }
 
	// 登录
	public static void GameLogin(string serverId)
	{
		// Self SDK editions log in through the user wrapper and ignore serverId. All other
		// editions go through AnySDK with serverId and an empty second argument.
		if (isSelfSDK()) {
			//此处必须是self sdk，
			Log("GameLogin kkkkkkkkkkkkkkkkk");
			_userplugin.Call("userLogin");
		}else{
			//此处可以是anysdk或者coco
			AnySDKUser.getInstance().login(serverId, string.Empty);
		}
	}
	 /// <summary>
	 /// Forwards the four purchase strings to the pay wrapper unchanged, and does nothing off
	 /// Android.
	 /// </summary>
	 public static void purchaseProduct(string orderID,string productID,string productName,string productPrice){
		if (Application.platform == RuntimePlatform.Android) { 
		
			_plugin.Call("purchaseProduct",orderID,productID,productName,productPrice); 
		}
	}
	// 获取更多游戏
	public static void getMoreGame()
	{
        Debug.Log("getMoreGame2");
        if (Application.platform == RuntimePlatform.Android)
        {
			
			_plugin.Call("getMoreGame");
        }
	}
	 public static void exit(){
		if (Application.platform == RuntimePlatform.Android) {
			
			// Editions that are self SDK but not operator exit through GameExit on the user
			// wrapper; for example, EDITON_MM takes that path. EDITON_CMGC is both, so it falls
			// through to exitGame on the pay wrapper, as does every edition that is not self SDK.
			if(isSelfSDK() && !isOperator()){
                Debug.Log("GameExit kkkkkkkkkkkkkkkkk");
				_userplugin.Call("GameExit");
			}else{
				_plugin.Call("exitGame");
			}
		}
	}
		//初始化游戏
	 public static void init(){
		if (Application.platform == RuntimePlatform.Android) { 
			
			_plugin.Call("payInit");
		}
	}
	/// <summary>
	/// Returns null off Android, and every is* check below treats null as a non-match and returns
	/// false.
	/// </summary>
	public static string getOpType(){
		if (Application.platform != RuntimePlatform.Android) {
			return null;
		}
		return _plugin.Call<string>("getOpType");
	}
	
	public static bool isOperator(){
		
		bool flag = false;
		string channel = getOpType ();
		if (channel != null) {
			// Only these two editions count as operators; EDITON_EGAMEUSER does not.
			if(channel.Equals(PluginBridge.EDITON_CMGC) || channel.Equals(PluginBridge.EDITON_EGAME)){
				flag = true;
			}
		}
		return flag;
		
	}
	
	public static bool isOpe(){
		
		bool flag = false;
		// Unlike the checks around it, this one matches the numeric channel id from the utility
		// class, not the edition string, against a fixed list.
		string channel = getChannelId();
		if (channel != null) {
			if(     channel.Equals("000013") || channel.Equals("000032") ||
   		        channel.Equals("000056") || channel.Equals("000266")||
                channel.Equals("000934") || channel.Equals("000255")||
                channel.Equals("000020") || channel.Equals("000442")||
				channel.Equals("000286") || channel.Equals("000084")||
				channel.Equals("000556") || channel.Equals("000023")||
				channel.Equals("000526") || channel.Equals("000687")||
				channel.Equals("000800") || channel.Equals("000797")||
				channel.Equals("000799") || channel.Equals("000798")||
				channel.Equals("000215") || channel.Equals("000007")||
				channel.Equals("000332") || channel.Equals("000491")||
				channel.Equals("111235") || channel.Equals("000368")||
				channel.Equals("111236") || channel.Equals("000015")||
				channel.Equals("000123") || channel.Equals("001197")||
				channel.Equals("000965") || channel.Equals("001219")||
				channel.Equals("000009") || channel.Equals("000976")||
				channel.Equals("111262") || channel.Equals("000955")||
				channel.Equals("001069") || channel.Equals("000424")||
				channel.Equals("001169") || channel.Equals("111316")||
				channel.Equals("001192") || channel.Equals("000976")||
				channel.Equals("000936"))
			{
				flag = true;
			}
		}
		return flag;

	}
	
	public static bool isSelfSDK(){

		string channel = getOpType ();
		if (channel == null)
						return false;

		// True for every edition constant except EDITON_ANYSDK, EDITON_COCO and EDITON_NONE.
		return channel.Equals (PluginBridge.EDITON_CMGC) || channel.Equals (PluginBridge.EDITON_EGAME) ||
				channel.Equals (PluginBridge.EDITON_CU) || channel.Equals (PluginBridge.EDITON_MM) ||
				channel.Equals (PluginBridge.EDITON_BAIDU) || channel.Equals (PluginBridge.EDITON_UC) ||
				channel.Equals (PluginBridge.EDITON_TUDOU) ||channel.Equals (PluginBridge.EDITON_UCPAY)||
				channel.Equals (PluginBridge.EDITON_SOHU)||channel.Equals(PluginBridge.EDITON_WIFI)||
				channel.Equals (PluginBridge.EDITON_EGAMEUSER);

	}
	
	public static bool isAnySdk(){
		
		string channel = getOpType ();
		if (channel == null)
			return false;
		// Calls getOpType a second time, so each of these checks makes two Java calls.
		return getOpType ().Equals (PluginBridge.EDITON_ANYSDK);
		
	}
	
	public static bool isEditNone() {
		string channel = getOpType ();
		if (channel == null)
			return false;
		return getOpType ().Equals (PluginBridge.EDITON_NONE);
	}
	
	public static bool isCoCo(){
		string channel = getOpType ();
		if (channel == null)
			return false;
		return getOpType ().Equals (PluginBridge.EDITON_COCO);
	}
	//2015-6-25 获取渠道id
	public static string getChannelId(){
	
		string name = null;
			// Creates a fresh class handle on each call and, like the other utility helpers here,
			// has no platform check.
			AndroidJavaClass jclass = new AndroidJavaClass ("com.lordato.util.ToolUtils");
			name = jclass.CallStatic<string> ("getChannelId");
		return name;
	}
		//2015-6-25 获取sim卡类型
	public static string getSIMType(){
		string name = null;
			AndroidJavaClass jclass = new AndroidJavaClass ("com.lordato.util.ToolUtils");
			name = jclass.CallStatic<string> ("getSIMType");
		return name;
	
	}
	//2015-7-31 是否打开声音
	public static bool isSound(){
		// Off Android, sound is reported as on.
		if (Application.platform != RuntimePlatform.Android) {
			return true;
		}
		return _plugin.Call<bool>("isSound");
	}
	
		//2015-6-25 打电话
	public static void callPhone(string telNumber){
		AndroidJavaClass jclass = new AndroidJavaClass ("com.lordato.util.ToolUtils");
		jclass.CallStatic ("callPhone",telNumber);
		
	}
	
	/// <summary>
	/// Has an empty body, so every PluginBridge.Log call in this code produces no output.
	/// </summary>
	public static void Log(string msg)
	{
		
	}
	
	public static bool isNotChannelLogin(){
		
		bool flag = false;
		string channel = getOpType ();
		if (channel != null) {
			// Matches the same editions as isSelfSDK minus EDITON_UCPAY, EDITON_SOHU, EDITON_WIFI
			// and EDITON_EGAMEUSER.
			if(channel.Equals(PluginBridge.EDITON_CMGC) || channel.Equals(PluginBridge.EDITON_CU) || 
				channel.Equals(PluginBridge.EDITON_EGAME) || channel.Equals(PluginBridge.EDITON_MM)||
				channel.Equals(PluginBridge.EDITON_BAIDU) || channel.Equals(PluginBridge.EDITON_UC) ||
				channel.Equals(PluginBridge.EDITON_TUDOU)
				){
				flag = true;
			}
		}
		return flag;
		
	}
	
	public static string getVersion(){

			AndroidJavaClass jclass = new AndroidJavaClass ("com.lordato.util.ToolUtils");
		 return jclass.CallStatic<string> ("getVersion");
	}
	
	public static void showWebView(string url){
			AndroidJavaClass jclass = new AndroidJavaClass ("com.lordato.util.ToolUtils");
		 jclass.CallStatic("showWebView",url);
	}
	
	
	public static bool getSMSIsNull(){
		bool isNull = false;

			AndroidJavaClass jclass = new AndroidJavaClass ("com.lordato.util.ToolUtils");
			isNull = jclass.CallStatic<bool> ("getSMSIsNull");
		
		return isNull;
		
	}
	
	public static void onPauseforChannel(){
		
		  Debug.Log("onPauseforChannel1");
		// Calling Equals on the constant keeps this check false, rather than throwing, when
		// getOpType returns null off Android.
		if (PluginBridge.EDITON_BAIDU.Equals(getOpType()))
		{
            Debug.Log("onPauseforChannel2");
			_userplugin.Call("baiduPause");
		}
		
	}
	
	public static void ToShare(SHARE_TYPE _type, SHARE_PAGE page, List<string> text){
        Debug.Log("kkkkkk_ToShare2");
		    // Sharing is handed to PluginScript.setShare with the type, page and text unchanged.
		    PluginScript.setShare(_type,page,text);
	}
	
	/// <summary>
	/// Takes only a share type and has an empty body, so calling it does nothing.
	/// </summary>
	public static void ToShare(SHARE_TYPE _type){
    
	}
	
}
}
