/*
 * Checks which backend the SDK bridge sends each call to on a simulated Android host, chosen by
 * the edition in IAPWrapper.OpType and the channel in ToolUtils.ChannelId. Every backend writes
 * what it is asked to do into android.util.Log.Lines, so tests compare exact log lines. Each test
 * starts through On, which resets the host, sets the platform, edition and channel, and clears the
 * log; then it calls PluginBridge, PluginPay, PluginAnalytics or PluginPush. Static ToolUtils
 * values changed in a test are set back at its end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using anysdk;
using com.lordato.pay;
using com.lordato.util;
using sdkplugin;
using UnityEngine;
using Xunit;
using Log = android.util.Log;

// The Java side and AnySDK log what they are asked to logcat (android.util.Log.Lines).
public class SdkTests
{
	// On Android with this edition and channel; PluginBridge reads the platform once, on first touch.
	static void On(string edition = "EDITON_NONE", string channel = "000001")
	{
		// Resetting first makes the bridge read the platform again after it is set to Android
		// below.
		Host.Reset();
		Application.platform = RuntimePlatform.Android;
		IAPWrapper.OpType = edition;
		ToolUtils.ChannelId = channel;
		Log.Lines.Clear();
	}

	static void Pay(string product, bool paytype)
	{
		// Only the product and paytype vary; the order id o1 and the role fields are fixed, so the
		// payload asserts can name them.
		PluginPay.getInstance().payForProduct("o1", product, "Gold", "6", "r9", "Kim", "3", "10", paytype);
	}

	[Fact]
	public void AlertGoesThroughTheJavaBinder()
	{
		On();
		MNativeManager.ShowAlert("Title", "Body", "OK");
		Assert.Equal(new[] { "NativeBinder: showAlert Title|Body|OK" }, Log.Lines);
	}

	[Fact]
	public void PublicDownloadsIsNullOffAndroidAndTheDeviceFolderOnIt()
	{
		// Without On the platform is not Android, so the path is null.
		Host.Reset();
		Assert.Null(UnityPath.PublicDownloadsPath);
		On();
		string path = UnityPath.PublicDownloadsPath;
		Assert.True(Directory.Exists(path));
		Assert.Equal("Download", Path.GetFileName(path));
	}

	[Fact]
	public void AnalyticsSessionsAndAccountReachTheWrapper()
	{
		On();
		PluginAnalytics a = PluginAnalytics.getInstance();
		a.startSession();
		a.stopSession();
		// LOGOUT goes out as "1", and a Server_Id of "1" is added to the account JSON.
		a.setAccount("id7", "Kim", "12", AccountOperate.LOGOUT);
		Assert.Equal(new[] { "Analytics: startSession", "Analytics: stopSession",
			"Analytics: setAccount {\"Account_Id\":\"id7\",\"Account_Name\":\"Kim\",\"Account_Level\":\"12\",\"Account_Operate\":\"1\",\"Server_Id\":\"1\"}" }, Log.Lines);
	}

	[Theory]
	[InlineData("EDITON_MM", true, false, "User: GameExit", "User: userLogin")]
	[InlineData("EDITON_CMGC", true, true, "IAP: exitGame", "User: userLogin")]
	[InlineData("EDITON_ANYSDK", false, false, "IAP: exitGame", "AnySDK: login 7|")]
	[InlineData("EDITON_NONE", false, false, "IAP: exitGame", "AnySDK: login 7|")]
	public void EditionPicksTheSdkForExitAndLogin(string edition, bool self, bool op, string exit, string login)
	{
		// MM and CMGC count as self SDK, and only CMGC also as operator. MM exits through the user
		// plugin and the rest through IAP; self-SDK logins go to the user plugin, the others to
		// AnySDK with the id and an empty second field.
		On(edition);
		Assert.Equal(self, PluginBridge.isSelfSDK());
		Assert.Equal(op, PluginBridge.isOperator());
		Assert.Equal(edition == "EDITON_ANYSDK", PluginBridge.isAnySdk());
		Assert.Equal(edition == "EDITON_NONE", PluginBridge.isEditNone());
		PluginBridge.exit();
		PluginBridge.GameLogin("7");
		Assert.Equal(new[] { exit, login }, Log.Lines);
	}

	[Fact]
	public void BridgeAnswersTheSettingsAndForwardsCalls()
	{
		On("EDITON_BAIDU", "000255");
		ToolUtils.SIMType = "CMCC";
		ToolUtils.Version = "2.3";
		ToolUtils.SMSIsNull = true;
		IAPWrapper.Sound = false;
		Assert.True(PluginBridge.isOpe());
		Assert.Equal("000255", PluginBridge.getChannelId());
		Assert.Equal("CMCC", PluginBridge.getSIMType());
		Assert.Equal("2.3", PluginBridge.getVersion());
		Assert.True(PluginBridge.getSMSIsNull());
		Assert.False(PluginBridge.isSound());
		IAPWrapper.Sound = true;
		// Once sound is back on, each call below writes one log line; the share type and page go
		// out as numeric codes followed by the list items.
		PluginBridge.init();
		PluginBridge.getMoreGame();
		PluginBridge.purchaseProduct("o1", "gold_01", "Gold", "6");
		PluginBridge.callPhone("10086");
		PluginBridge.showWebView("http://localhost/");
		PluginBridge.onPauseforChannel();
		PluginBridge.ToShare(PluginBridge.SHARE_TYPE.WEIXIN_FRIENDS, PluginBridge.SHARE_PAGE.CARD_PAGE, new List<string> { "a", "b" });
		Assert.Equal(new[] { "IAP: payInit", "IAP: getMoreGame", "IAP: purchaseProduct o1|gold_01|Gold|6: unpaid",
			"Tool: callPhone 10086", "Tool: showWebView http://localhost/", "User: baiduPause", "Tool: setShare 1|4|a|b" }, Log.Lines);
		// Channel 000001 does not count as ope; the ToolUtils values set above are then put back
		// for later tests.
		ToolUtils.ChannelId = "000001";
		Assert.False(PluginBridge.isOpe());
		ToolUtils.SIMType = "";
		ToolUtils.Version = "1.0";
		ToolUtils.SMSIsNull = false;
	}

	[Fact]
	public void OffAndroidTheBridgeAnswersDefaultsAndLogsInThroughAnySdk()
	{
		On("EDITON_MM");
		Assert.True(PluginBridge.isSelfSDK());
		// After the reset the platform is off Android: the op type is null, sound reads true, and
		// no call writes anything except GameLogin, which still goes through AnySDK.
		Host.Reset();
		Assert.Null(PluginBridge.getOpType());
		Assert.False(PluginBridge.isSelfSDK());
		Assert.True(PluginBridge.isSound());
		PluginBridge.exit();
		PluginBridge.init();
		PluginBridge.purchaseProduct("o1", "gold_01", "Gold", "6");
		PluginBridge.onPauseforChannel();
		PluginBridge.GameLogin("7");
		Assert.Equal(new[] { "AnySDK: login 7|" }, Log.Lines);
	}

	[Fact]
	public void PayRemapsTheProductPerChannel()
	{
		On("EDITON_ANYSDK", "000078");
		// AnySDK pays through the first plugin id, p1.
		AnySDKIAP.PluginIds.Clear();
		AnySDKIAP.PluginIds.Add("p1");
		// Channel 000078 maps gold_02 to product id "2", and the server order id is sent as EXT.
		Pay("gold_02", false);
		Assert.Equal("o1", PluginPay.getInstance().getServerOrderId());
		Assert.Equal("AnySDK: payForProduct p1 {\"Product_Price\":\"6\",\"Product_Id\":\"2\",\"Product_Name\":\"Gold\",\"Server_Id\":\"1\",\"Product_Count\":\"1\","
			+ "\"Role_Id\":\"r9\",\"Role_Name\":\"Kim\",\"Role_Grade\":\"3\",\"Role_Balance\":\"10\",\"EXT\":\"o1\"}: unpaid", Log.Lines.Single());
		// A product missing from that channel's map throws KeyNotFoundException; under channel
		// 000020 the id passes through unchanged and a character is put before the name.
		Assert.Throws<KeyNotFoundException>(() => Pay("gold_99", false));
		ToolUtils.ChannelId = "000020";
		Log.Lines.Clear();
		Pay("gold_99", false);
		Assert.Contains("\"Product_Id\":\"gold_99\",\"Product_Name\":\"个Gold\"", Log.Lines.Single());
	}

	[Fact]
	public void PayTakesThePayWrapperOrAnySdk()
	{
		On("EDITON_ANYSDK", "000078");
		AnySDKIAP.PluginIds.Clear();
		// Of the three payments, only two reach the pay wrapper, and none goes through AnySDK,
		// since no plugin id is registered.
		Pay("gold_02", true);
		Pay("gold_02", false);
		ToolUtils.ChannelId = "000255";
		Pay("gold_02", false);
		string wrapper = "IAP: purchaseProduct o1|gold_02|Gold|6: unpaid";
		Assert.Equal(new[] { wrapper, wrapper }, Log.Lines);
	}

	[Fact]
	public void PushKeepsItsStateAliasesAndTags()
	{
		// Does not call On: the push state lives in the AnySDKPush instance, which holds the
		// started flag, aliases and tags, and closing the push clears all three.
		PluginPush push = PluginPush.getInstance();
		AnySDKPush sdk = AnySDKPush.getInstance();
		push.startPush();
		push.setAlias("kim");
		push.setTags(new List<string> { "a", "b" });
		push.delTags(new List<string> { "a" });
		Assert.True(sdk.Started);
		Assert.Equal(new[] { "kim" }, sdk.Aliases);
		Assert.Equal(new[] { "b" }, sdk.Tags);
		push.delAlias("kim");
		push.delTags(new List<string> { "b" });
		push.closePush();
		Assert.False(sdk.Started);
		Assert.Empty(sdk.Aliases);
		Assert.Empty(sdk.Tags);
	}
}
