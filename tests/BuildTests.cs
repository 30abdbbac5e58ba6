using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BuildTests : IDisposable
{
	public BuildTests() { Host.Reset(); }
	public void Dispose() { Host.Reset(); }

	[Fact]
	public void BroadcastTunnelReachesEveryReceiverUntilRemoved()
	{
		var got = new List<string>();
		Action<int> a = v => got.Add("a" + v), b = v => got.Add("b" + v), c = v => got.Add("c" + v);
		BroadcastTunnel<string, int>.Add("k", a);
		BroadcastTunnel<string, int>.Adds("k", new[] { b, c });
		// Receivers hear a key in the order they were added, and notifying a key with no receivers
		// adds nothing and does not throw.
		BroadcastTunnel<string, int>.Notify("k", 1);
		Assert.True(BroadcastTunnel<string, int>.Remove("k", b));
		BroadcastTunnel<string, int>.Notify("k", 2);
		BroadcastTunnel<string, int>.Notify("other", 3);
		Assert.Equal(new[] { "a1", "b1", "c1", "a2", "c2" }, got);
		Assert.True(BroadcastTunnel<string, int>.RemoveAllByKey("k"));
		Assert.False(BroadcastTunnel<string, int>.Remove("k", a));
		BroadcastTunnel<string, int>.Add("x", a);
		// After RemoveAll with a null list, notifying x reaches nobody, so the count stays 5.
		BroadcastTunnel<string, int>.RemoveAll("x", null);
		BroadcastTunnel<string, int>.Notify("x", 4);
		Assert.Equal(5, got.Count);
		// A receiver may remove itself while it is notified; the others still hear it.
		Action<int> once = null;
		once = v => { got.Add("once" + v); BroadcastTunnel<string, int>.Remove("s", once); };
		BroadcastTunnel<string, int>.Adds("s", new[] { once, a });
		BroadcastTunnel<string, int>.Notify("s", 5);
		BroadcastTunnel<string, int>.Notify("s", 6);
		BroadcastTunnel<string, int>.RemoveAllByKey("s");
		// Entries 5 to 7 show that once hears only 5, while a hears both 5 and 6.
		Assert.Equal(new[] { "once5", "a5", "a6" }, got.GetRange(5, 3));
	}

	[Fact]
	public void EventTunnelSendsToTheOneReceiver()
	{
		string got = null;
		EventTunnel<int, string>.Regist(1, v => got = v);
		// A key holds a single receiver, so registering it again throws.
		Assert.Throws<ArgumentException>(() => EventTunnel<int, string>.Regist(1, v => { }));
		EventTunnel<int, string>.Send(1, "hi");
		Assert.Equal("hi", got);
		Assert.True(EventTunnel<int, string>.Unregist(1));
		Assert.False(EventTunnel<int, string>.Unregist(1));
		// A send to a key with no receiver is dropped, leaving got at hi.
		EventTunnel<int, string>.Send(1, "lost");
		EventTunnel<int, string>.Regist(2, v => got = v);
		EventTunnel<int, string>.UnregistAll(2, null);
		EventTunnel<int, string>.Send(2, "lost");
		Assert.Equal("hi", got);
	}

	[Fact]
	public void CancellableSignalCancelsByFlagOrFunction()
	{
		bool stop = false;
		var byFunc = new CancellableSignal(() => stop, "f");
		var byFlag = new CancellableSignal();
		Assert.False(CancellableSignal.IsCanceled(byFunc));
		stop = true;
		Assert.True(CancellableSignal.IsCanceled(byFunc));
		Assert.False(CancellableSignal.IsCanceled(byFlag));
		CancellableSignal.Cancel(byFlag);
		Assert.True(CancellableSignal.IsCanceled(byFlag));
		Assert.False(CancellableSignal.IsCanceled(null));
		Assert.Equal("f", byFunc.ToString());
	}

	/// <summary>
	/// Never ends: each step records its count and yields null, so the next step waits for the
	/// following frame.
	/// </summary>
	static IEnumerator Count(List<int> ticks)
	{
		for (int i = 0; ; ++i) { ticks.Add(i); yield return null; }
	}

	[Fact]
	public void CoroutineTaskManagerRunsAndStopsTasks()
	{
		var ticks = new List<int>();
		var other = new List<int>();
		// With no manager component present, AddTask returns null and runs nothing.
		Assert.Null(CoroutineTaskManager.AddTask(Count(ticks)));
		var go = new GameObject("tasks");
		go.AddComponent<CoroutineTaskManager>();
		var one = CoroutineTaskManager.AddTask(Count(ticks));
		CoroutineTaskManager.AddTask(Count(other));
		// Each task takes its first step when added and then one per frame, so two frames give 0,
		// 1, 2. After one is removed, only other advances, reaching four entries.
		Host.Frame(2);
		Assert.Equal(new[] { 0, 1, 2 }, ticks);
		CoroutineTaskManager.RemoveTask(one);
		Host.Frame();
		Assert.Equal(3, ticks.Count);
		Assert.Equal(4, other.Count);
		CoroutineTaskManager.AddTask(Count(ticks));
		CoroutineTaskManager.AddTask(Count(ticks));
		// Each new task steps once on AddTask, bringing ticks to 5. ClearTasks then stops every
		// task, other included.
		CoroutineTaskManager.ClearTasks();
		Host.Frame();
		Assert.Equal(5, ticks.Count);
		Assert.Equal(4, other.Count);
		go.SetActive(false);
		// An inactive manager refuses tasks, and so does a destroyed one below.
		Assert.Null(CoroutineTaskManager.AddTask(Count(ticks)));
		Object.Destroy(go);
		Host.Frame();
		Assert.Null(CoroutineTaskManager.AddTask(Count(ticks)));
	}

	[Fact]
	public void CountTimingFiresEveryCountthUpdate()
	{
		// UpdateTiming returns true on every third call. After Reset the count restarts, so the
		// next call gives false with Current at 1.
		var t = new CountTiming(3);
		var fired = new List<bool>();
		for (int i = 0; i < 6; ++i) fired.Add(t.UpdateTiming());
		Assert.Equal(new[] { false, false, true, false, false, true }, fired);
		Assert.True(t.IsTiming);
		t.UpdateTiming(); t.Reset();
		Assert.False(t.UpdateTiming());
		Assert.Equal(1, t.Current);
	}

	[Fact]
	public void DebugConsoleShowsLogsAndAnswersItsButtons()
	{
		var console = new GameObject("console").AddComponent<DebugConsole>();
		Debug.Log("hello");
		Debug.Log("hello");
		Debug.LogError("bad");
		Host.Frame();
		// Logs are kept while the console is hidden, and nothing is drawn until BackQuote opens
		// it.
		Assert.Equal(string.Empty, Host.ScreenText);
		Host.PressKey(KeyCode.BackQuote);
		Host.Frame();
		Assert.True(console.show);
		Assert.Equal(new[] { "== Console ==", "hello", "hello", "bad", "[Clear]", "[Exit]", "[ ] Collapse" }, Host.ScreenText.Split('\n'));
		Host.Click("Collapse");
		Host.Frame(2);
		// Collapse merges the repeated hello into one line.
		Assert.Equal(new[] { "== Console ==", "hello", "bad", "[Clear]", "[Exit]", "[x] Collapse" }, Host.ScreenText.Split('\n'));
		Host.Click("Clear");
		Host.Frame(2);
		Assert.DoesNotContain("hello", Host.ScreenText);
		Host.Click("Exit");
		Host.Frame(2);
		Assert.False(console.show);
		Assert.Equal(string.Empty, Host.ScreenText);
		Debug.Log(new string('x', 20000));
		Host.PressKey(KeyCode.BackQuote);
		Host.Frame();
		// A 20000-character message is drawn cut to its first 15000 characters.
		Assert.Contains(new string('x', 15000) + "\n", Host.ScreenText);
		Assert.DoesNotContain(new string('x', 15001), Host.ScreenText);
	}

	[Fact]
	public void KameleonBridgeAnswersNotSupported()
	{
		var errors = new List<KameleonBridgeCS.Error>();
		KameleonBridgeCS.Login(e => errors.Add(e));
		KameleonBridgeCS.GuestLogin(e => errors.Add(e));
		string account = null, order = null;
		KameleonBridgeCS.UserInfo((e, id, nick, url) => { errors.Add(e); account = id + nick + url; });
		KameleonBridgeCS.BindGuestAccount(e => errors.Add(e));
		KameleonBridgeCS.ShowUserCenter(e => errors.Add(e));
		KameleonBridgeCS.Payment("p", "id", 1f, "", "", "", "", "", "", "", "", "", "", (e, o) => { errors.Add(e); order = o; });
		KameleonBridgeCS.Logout(e => errors.Add(e));
		// A null callback adds no error and does not throw. Every other call reports the
		// not-supported error under its own function name.
		KameleonBridgeCS.Login(null);
		Assert.Equal(new[] { "Login", "GuestLogin", "UserInfo", "BindGuestAccount", "ShowUserCenter", "Payment", "Logout" },
			errors.ConvertAll(e => e.FunctionName));
		Assert.All(errors, e => Assert.Equal(KameleonBridgeCS.KameleonErrorTestUnity, e.Code));
		// UserInfo and Payment pass empty strings along with the error, so both concatenations are
		// empty.
		Assert.Equal("", account);
		Assert.Equal("", order);
		string json = errors[0].ToString();
		Assert.Contains("\"FunctionName\": \"Login\"", json);
		Assert.Contains("\"DebugMessage\": \"Domain=KABridge_Error_NotSupported Code=-1234567 \\\"KameleonSDK not supported.\\\"\"", json);

		KameleonBridgeCS.OnLoginCallback login = e => { };
		KameleonBridgeCS.RegistOnLogin(login);
		KameleonBridgeCS.RegistOnLogout(null);
		Assert.Same(login, KameleonBridgeCS.GetOnLogin());
		Assert.Null(KameleonBridgeCS.GetOnLogout());
		// After Reset every flag reads false except UseGuestLogin, and version, channel and token
		// read 0.0.0, empty and 0.
		KameleonBridgeCS.Reset();
		Assert.False(KameleonBridgeCS.IsInitialized || KameleonBridgeCS.IsSandbox || KameleonBridgeCS.IsAuthorized || KameleonBridgeCS.UseUserCenter);
		Assert.True(KameleonBridgeCS.UseGuestLogin);
		Assert.Equal("0.0.0/empty/0", KameleonBridgeCS.SdkVersion + "/" + KameleonBridgeCS.ChannelName + "/" + KameleonBridgeCS.AccessToken);
	}

	[Fact]
	public void UnityPathGivesTheEngineFolders()
	{
		string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unitypath-" + Guid.NewGuid().ToString("N"));
		// The test sets Application's paths directly, and UnityPath reads them back unchanged.
		Application.persistentDataPath = System.IO.Path.Combine(dir, "doc");
		Application.temporaryCachePath = System.IO.Path.Combine(dir, "tmp");
		Assert.Equal(Application.persistentDataPath, UnityPath.DocumentPath);
		Assert.Equal(Application.temporaryCachePath, UnityPath.TempPath);
		System.IO.Directory.Delete(dir, true);
	}

	[Fact]
	public void WeChatBridgeAnswersNotSupported()
	{
		int error = 0;
		Assert.False(WeChatBridgeCS.InitWithAppID("app"));
		// The callback runs before the call returns, passing -12345.
		WeChatBridgeCS.SendImageMoments(e => error = e);
		Assert.Equal(-12345, error);
	}

	[Fact]
	public void ButtonRectComesFromTheBoxCollider()
	{
		var go = new GameObject("button");
		go.transform.localPosition = new Vector3(100, 50, 0);
		go.transform.localScale = new Vector3(2, 3, 1);
		var box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(5, -5, 0);
		box.size = new Vector3(40, 20, 0);
		var button = go.AddComponent<UIButtonCode>();
		// Scale 2×3 makes the 40×20 box 80×60 and moves its center to (100+5×2, 50−5×3) = (110,
		// 35). The rect starts half a size back, at (70, 5).
		Assert.Equal(new Rect(70, 5, 80, 60), button.rect);
		Assert.Same(box, button.buttonCollider);
	}

	[Fact]
	public void FollowerCopiesTheTargetsLocalPosition()
	{
		var target = new GameObject("target");
		var parent = new GameObject("parent");
		parent.transform.localPosition = new Vector3(10, 0, 0);
		target.transform.parent = parent.transform;
		var follower = new GameObject("follower").AddComponent<UIFollower>();
		follower.target = target;
		target.transform.localPosition = new Vector3(3, 4, 5);
		Host.Frame();
		// The follower takes the target's local (3, 4, 5), not its world (13, 4, 5) under the
		// parent. With no target it keeps its last position.
		Assert.Equal(new Vector3(3, 4, 5), follower.transform.localPosition);
		follower.target = null;
		target.transform.localPosition = Vector3.zero;
		Host.Frame();
		Assert.Equal(new Vector3(3, 4, 5), follower.transform.localPosition);
	}

	[Fact]
	public void GaugeActionAcceleratesTowardItsValue()
	{
		var gauge = new GameObject("gauge").AddComponent<UIGaugeNormalizedAction>();
		gauge.Set(0f);
		// Playing toward the value the gauge already holds starts nothing.
		Assert.False(gauge.Play(0f, 0f));
		Assert.True(gauge.Play(0.5f, 10f));
		Assert.Equal(UIGaugeNormalizedAction.ACTION_STATE.Add, gauge.State);
		// The action runs from 10 to 11. At 10.5, halfway, the value is 0.5 × 0.5^1.5 ≈ 0.177, an
		// accelerating curve.
		Assert.Equal(11f, gauge.ActionSecTimeEnd, 4);
		gauge.Update_(10.5f);
		Assert.Equal(0.5f * Mathf.Pow(0.5f, 1.5f), gauge.Value, 4);
		Assert.True(gauge.Play(0.1f, 10.5f));
		// A target below the current value switches to Erase. Updating past the end lands exactly
		// on 0.1 and ends the action.
		Assert.Equal(UIGaugeNormalizedAction.ACTION_STATE.Erase, gauge.State);
		gauge.Update_(100f);
		Assert.Equal(0.1f, gauge.Value);
		Assert.False(gauge.IsAction);
	}
}
