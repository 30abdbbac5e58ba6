// Stand-in for the game's Android plugin (Java classes reached through AndroidJavaClass): settings answer, actions are logged to logcat.
using android.util;

namespace kr.m
{
	public class NativeBinder
	{
		public static NativeBinder Instance = new NativeBinder();
		public void showAlert(string title, string message, string button) { Log.i("NativeBinder", "showAlert " + title + "|" + message + "|" + button); }
	}
}

namespace com.lordato.analytics
{
	public class AnalyticsWrapper
	{
		static readonly AnalyticsWrapper instance = new AnalyticsWrapper();
		public static AnalyticsWrapper getInstance() { return instance; }
		public void startSession() { Log.i("Analytics", "startSession"); }
		public void stopSession() { Log.i("Analytics", "stopSession"); }
		public void setAccount(string account) { Log.i("Analytics", "setAccount " + account); }
	}
}

namespace com.lordato.pay
{
	public class IAPWrapper
	{
		// The build's edition and whether sound is on.
		public static string OpType = "EDITON_NONE";
		public static bool Sound = true;
		static readonly IAPWrapper instance = new IAPWrapper();
		public static IAPWrapper getInstance() { return instance; }
		public string getOpType() { return OpType; }
		public bool isSound() { return Sound; }
		public void purchaseProduct(string orderId, string productId, string productName, string price) { Log.i("IAP", "purchaseProduct " + orderId + "|" + productId + "|" + productName + "|" + price + ": unpaid"); }
		public void getMoreGame() { Log.i("IAP", "getMoreGame"); }
		public void exitGame() { Log.i("IAP", "exitGame"); }
		public void payInit() { Log.i("IAP", "payInit"); }
	}
}

namespace com.lordato.user
{
	public class GameUserWrapper
	{
		static readonly GameUserWrapper instance = new GameUserWrapper();
		public static GameUserWrapper getInstance() { return instance; }
		public void userLogin() { Log.i("User", "userLogin"); }
		public void GameExit() { Log.i("User", "GameExit"); }
		public void baiduPause() { Log.i("User", "baiduPause"); }
	}
}

namespace com.lordato.util
{
	public class ToolUtils
	{
		// The device's and the build's facts.
		public static string ChannelId = "000000", SIMType = "", Version = "1.0";
		public static bool SMSIsNull;
		public static string getChannelId() { return ChannelId; }
		public static string getSIMType() { return SIMType; }
		public static string getVersion() { return Version; }
		public static bool getSMSIsNull() { return SMSIsNull; }
		public static void callPhone(string number) { Log.i("Tool", "callPhone " + number); }
		public static void showWebView(string url) { Log.i("Tool", "showWebView " + url); }
		public static void setShare(int type, int page, string[] text) { Log.i("Tool", "setShare " + type + "|" + page + "|" + string.Join("|", text)); }
	}
}
