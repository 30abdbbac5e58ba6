// Stand-in for the AnySDK Unity plugin: user login and IAP (answers unpaid), logged to logcat; push, which keeps its state; and its util.
using System.Collections.Generic;
using android.util;
using Newtonsoft.Json;

namespace anysdk
{
	/// <summary>
	/// Imitates AnySDK's singletons: login and pay only log, while push just records its started
	/// flag, aliases and tags for tests to read.
	/// </summary>
	public enum AccountOperate { LOGIN, LOGOUT }

	public class AnySDKUser
	{
		static readonly AnySDKUser instance = new AnySDKUser();
		public static AnySDKUser getInstance() { return instance; }
		public void login(string serverId, string info) { Log.i("AnySDK", "login " + serverId + "|" + info); }
	}

	public class AnySDKIAP
	{
		// The pay plugins this build lists.
		public static readonly List<string> PluginIds = new List<string>();
		static readonly AnySDKIAP instance = new AnySDKIAP();
		public static AnySDKIAP getInstance() { return instance; }
		public List<string> getPluginId() { return new List<string>(PluginIds); }
		public void payForProduct(Dictionary<string, string> info, string pluginId) { Log.i("AnySDK", "payForProduct " + pluginId + " " + AnySDKUtil.dictionaryToString(info) + ": unpaid"); }
	}

	public class AnySDKPush
	{
		public bool Started;
		public readonly HashSet<string> Aliases = new HashSet<string>(), Tags = new HashSet<string>();
		static readonly AnySDKPush instance = new AnySDKPush();
		public static AnySDKPush getInstance() { return instance; }
		public void startPush() { Started = true; }
		public void closePush() { Started = false; }
		public void setAlias(string alias) { Aliases.Add(alias); }
		public void delAlias(string alias) { Aliases.Remove(alias); }
		public void setTags(List<string> tags) { Tags.UnionWith(tags); }
		public void delTags(List<string> tags) { Tags.ExceptWith(tags); }
	}

	public static class AnySDKUtil
	{
		public static string dictionaryToString(Dictionary<string, string> map) { return JsonConvert.SerializeObject(map); }
	}
}
