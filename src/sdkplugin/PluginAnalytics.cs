/*
 * Forwards analytics calls from the game to a Java-side analytics wrapper. getInstance must run
 * first, because it creates the singleton and stores the wrapper object in the static _plugin.
 * startSession, stopSession and setAccount all call into whatever getInstance stored there.
 */
using UnityEngine;
using System.Collections.Generic;
using anysdk;

namespace sdkplugin
{

// 统计插件
public class PluginAnalytics
{
    // 统计插件实例
    private static PluginAnalytics _instance;
    // 统计插件包装类
    private static AndroidJavaObject _plugin;

    // 获取统计插件实例
    public static PluginAnalytics getInstance()
    {
        if (_instance == null) {
            _instance = new PluginAnalytics();
            // Get PluginWrapper instance
            AndroidJavaClass jclass = new AndroidJavaClass("com.lordato.analytics.AnalyticsWrapper");
            _plugin = jclass.CallStatic<AndroidJavaObject>("getInstance");
        }

        return _instance;
    }

    // start session
    public void startSession()
    {
        _plugin.Call("startSession");
    }

    // stop session
    public void stopSession()
    {
        _plugin.Call("stopSession");
    }
/// <summary>
/// Packs the account fields into a string map, with Server_Id fixed at "1" and accountOperate sent
/// as its integer value in text. It then serializes the map with AnySDKUtil.dictionaryToString and
/// passes that single string to the wrapper.
/// </summary>
public void setAccount(string accountId, string accountName, string accountLevel, AccountOperate accountOperate)
{
Dictionary<string, string> unity_map = new Dictionary<string, string>();
unity_map["Account_Id"] = accountId;
unity_map["Account_Name"] = accountName;
unity_map["Account_Level"] = accountLevel;
unity_map["Account_Operate"] = System.Convert.ToString((int) accountOperate);
		unity_map["Server_Id"] = "1";
		PluginBridge.Log("accountId:"+accountId+",accountName:"+accountName+",accountLevel"+accountLevel+",accountOperate"+System.Convert.ToString((int) accountOperate));
_plugin.Call("setAccount", anysdk.AnySDKUtil.dictionaryToString(unity_map));
}
}
}
