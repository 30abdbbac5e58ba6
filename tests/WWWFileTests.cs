/*
 * Tests texture downloads against a real HTTP server on the loopback address. The areas covered
 * are texture paths, saving to and reading back from the persistent data folder, version checks,
 * clearing and cancelling, waiting on several loads, and labels whose text names an image. The
 * nested server builds a valid PNG whose size comes from the requested file name, and it holds any
 * request under /slow/ until its gate is set, so a test can replace, clear or cancel a load while
 * it is still in flight. Each test gets its own server and its own temp folder as
 * persistentDataPath. It polls with Until or Settle, which step frames and sleep so the server
 * threads and callbacks can progress.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class WWWFileTests : IDisposable
{
	readonly Server srv = new Server();
	/// <summary>
	/// A fresh folder name per test instance, deleted in Dispose, means files saved by one test
	/// never answer another.
	/// </summary>
	readonly string docs = Path.Combine(Path.GetTempPath(), "wwwfile-" + Guid.NewGuid().ToString("N"));

	public WWWFileTests()
	{
		Host.Reset();
		Application.persistentDataPath = docs;
		new GameObject("tasks").AddComponent<CoroutineTaskManager>();
	}

	public void Dispose()
	{
		// The server is disposed first, so any request held at the gate is released before the
		// engine is reset and the folder removed.
		srv.Dispose();
		Host.Reset();
		if (Directory.Exists(docs)) Directory.Delete(docs, true);
	}

	// A real PNG of w x h transparent pixels.
	static byte[] Png(int w, int h)
	{
		// Each row of raw image data is one filter byte plus 4 bytes per pixel, all zero: 4 x 2
		// gives (4 × 4 + 1) × 2 = 34 bytes, zlib-compressed.
		var z = new MemoryStream();
		using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true))
			zs.Write(new byte[(w * 4 + 1) * h]);
		var ihdr = new byte[13];
		BinaryPrimitives.WriteInt32BigEndian(ihdr, w);
		BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), h);
		ihdr[8] = 8; ihdr[9] = 6;
		var png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		// The signature comes first, then the header, data and end chunks, in that order.
		Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void Chunk(Stream s, string type, byte[] data)
	{
		// Each chunk is a length, a four-byte type, the data and a four-byte check value, which is
		// 12 bytes beyond the data.
		var buf = new byte[data.Length + 12];
		BinaryPrimitives.WriteInt32BigEndian(buf, data.Length);
		Encoding.ASCII.GetBytes(type, 0, 4, buf, 4);
		data.CopyTo(buf, 8);
		uint c = 0xFFFFFFFF;
		// The check value is the CRC-32 of the type and data only, skipping the length, and it is
		// inverted before being written.
		for (int i = 4; i < buf.Length - 4; i++)
		{
			c ^= buf[i];
			for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320 & (0 - (c & 1)));
		}
		BinaryPrimitives.WriteUInt32BigEndian(buf.AsSpan(buf.Length - 4), ~c);
		s.Write(buf);
	}

	// Loopback server on an ephemeral port: ".../<w>x<h>.png" answers a PNG of that size, other
	// names 404; paths under "/slow/" wait for Gate.
	sealed class Server : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly string Root;
		public readonly ManualResetEventSlim Gate = new ManualResetEventSlim();
		public int Hits;

		public Server()
		{
			// Port 0 lets the system pick a free port; the probe is stopped right away so that
			// HttpListener can take the port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener.Prefixes.Add(Root);
			listener.Start();
			// GetContext blocks on this background thread while each request is answered on the
			// thread pool, so a held /slow/ request does not stop the others; closing the listener
			// ends the loop through the swallowed exception.
			new Thread(() => { try { while (true) { var ctx = listener.GetContext(); ThreadPool.QueueUserWorkItem(_ => Answer(ctx)); } } catch (Exception) { } }) { IsBackground = true }.Start();
		}

		void Answer(HttpListenerContext ctx)
		{
			// Hits counts every request, including those that then wait or get a 404. Tests use it
			// to prove that a load came from memory or disk.
			Interlocked.Increment(ref Hits);
			var name = ctx.Request.Url.AbsolutePath;
			if (name.StartsWith("/slow/")) Gate.Wait();
			name = Path.GetFileName(name);
			// The name "4x2.png" splits into "4", "2" and "png", which gives the PNG's width and
			// height.
			var size = name.Split('x', '.');
			try
			{
				if (char.IsDigit(name[0]))
				{
					var body = Png(int.Parse(size[0]), int.Parse(size[1]));
					ctx.Response.ContentLength64 = body.Length;
					ctx.Response.OutputStream.Write(body);
				}
				else ctx.Response.StatusCode = 404;
				ctx.Response.Close();
			}
			catch (Exception) { }
		}

		public void Dispose()
		{
			// The gate is set before the listener closes, so no pool thread stays blocked in
			// Answer.
			Gate.Set();
			listener.Close();
		}
	}

	static void Until(Func<bool> done)
	{
		// The loop runs up to 400 frames with 5 ms sleeps, at least 2 s, before the final check
		// fails the test.
		for (int i = 0; i < 400 && !done(); i++) { Host.Frame(); Thread.Sleep(5); }
		Assert.True(done());
	}

	static void Settle()
	{
		// Settle runs a fixed 40 frames after the gate is released. This gives late callbacks and
		// file writes the chance to show up before the test asserts they did not happen.
		for (int i = 0; i < 40; i++) { Host.Frame(); Thread.Sleep(5); }
	}

	static UITexture NewTexture()
	{
		return new GameObject("tex").AddComponent<UITexture>();
	}

	WWWFile.Result Load(string name, string file, WWWFile.OnResultCallback callback = null)
	{
		// Each load made here uses the same address for the url and for its single net location.
		return WWWFile.LoadFrom_File_or_Location(WWWFile.TYPE.Texture, file, srv.Root + name, WWWFile.Location.CreateNet(srv.Root + name, null), 16, WWWFile.ORDER.Default, callback);
	}

	[Fact]
	public void DownloadPathFactsAndTexturePathConversions()
	{
		var path = new WWWFile.DownloadPath("http://host/a.png", "img/a.png", "7", true);
		TexturePath tp = path;
		// Converting a download path to a TexturePath keeps its fields and marks it linked.
		// Converting back returns the same object, while a path built from a texture alone has no
		// url and converts to null.
		Assert.Equal(new object[] { "http://host/a.png", "img/a.png", "7", true, true }, new object[] { tp.Url, tp.FilePath, tp.Version, tp.IsBuildIn, tp.IsLinked });
		Assert.Equal("http://host/a.png", tp.Locations[0].Url);
		Assert.Same(path, (WWWFile.DownloadPath)tp);
		Assert.True(tp.IsUsingDownloadPath);
		var builtIn = new TexturePath(new Texture2D(2, 2));
		Assert.False(builtIn.IsUsingDownloadPath);
		Assert.Null(builtIn.Url);
		Assert.Null((WWWFile.DownloadPath)builtIn);
	}

	[Fact]
	public void QueryTextureLandsInUITextureAndSameVersionComesFromMemory()
	{
		var tex = NewTexture();
		bool? ok = null;
		tex.SetTextureWithQuery("img?url=" + srv.Root + "slow/4x2.png&file=img/a.png&ver=3", false, true, r => ok = r);
		// The /slow/ request is held, so the texture stays disabled until the download lands.
		Assert.False(tex.enabled);
		srv.Gate.Set();
		Until(() => ok != null);
		Assert.True(ok.Value && tex.enabled);
		Assert.Equal(4, tex.mainTexture.width);
		Assert.Equal(2, tex.mainTexture.height);
		// Saved under its file (not its version), with the version beside it.
		Assert.Equal(Png(4, 2), File.ReadAllBytes(Path.Combine(docs, "img/a.png")));

		var again = NewTexture();
		ok = null;
		again.SetTextureWithQuery("img?url=" + srv.Root + "slow/4x2.png&file=img/a.png&ver=3", false, true, r => ok = r);
		Until(() => ok != null);
		Assert.Same(tex.mainTexture, again.mainTexture);
		// With the same file and version, the second texture gets the very same texture object,
		// and the server still counts one hit.
		Assert.Equal(1, srv.Hits);

		// Widgets 100 and 60 wide with 20 between, centre pivots: the run is -90..90.
		again.cachedTransform.localScale = new Vector3(100, 1, 1);
		var right = NewTexture();
		right.cachedTransform.localScale = new Vector3(60, 1, 1);
		var c = UIWidgetExtension.CalculateCenterLeftRight(again, right, 20f);
		// Worked: A's centre is -90 + 50 = -40, and B's is 90 - 30 = 60.
		Assert.Equal(new[] { -40f, 60f }, new[] { c.posA, c.posB });
	}

	[Fact]
	public void SavedFileAnswersItsVersionElseDownloadFailureFallsBackToBuiltIn()
	{
		var tex = NewTexture();
		bool? ok = null;
		// The first load fetches 4x2.png from the server and saves it as b.png with version 1.
		tex.SetTexture(new WWWFile.DownloadPath(srv.Root + "4x2.png", "b.png", "1", false), false, true, r => ok = r);
		Until(() => ok != null);

		// Another url with the same file and version: the saved file answers, the server is not asked.
		ok = null;
		tex.SetTexture(new WWWFile.DownloadPath(srv.Root + "missing.png", "b.png", "1", false), false, true, r => ok = r);
		Until(() => ok != null);
		Assert.True(ok.Value);
		Assert.Equal(1, srv.Hits);

		// A newer version must be downloaded; the server has none, so the built-in texture shows.
		var builtIn = new Texture2D(2, 2);
		ok = null;
		// Version 2 beats the saved version 1, so the server is asked, for a second hit. Its 404
		// makes the result false, and the built-in texture shows with the widget enabled.
		tex.SetTexture(new TexturePath(new WWWFile.DownloadPath(srv.Root + "missing.png", "b.png", "2", false), builtIn), false, true, r => ok = r);
		Until(() => ok != null);
		Assert.False(ok.Value);
		Assert.Same(builtIn, tex.mainTexture);
		Assert.True(tex.enabled);
		Assert.Equal(2, srv.Hits);
	}

	[Fact]
	public void NewerSetTextureWinsAndClearTextureCancels()
	{
		var tex = NewTexture();
		var calls = new List<string>();
		tex.SetTexture(new WWWFile.DownloadPath(srv.Root + "slow/2x2.png", "old.png", "1", false), false, true, r => calls.Add("old"));
		// The first request is held at the gate and the second replaces it, so only "new" ever
		// calls back.
		tex.SetTexture(new WWWFile.DownloadPath(srv.Root + "8x2.png", "new.png", "1", false), false, true, r => calls.Add("new"));
		Until(() => calls.Count > 0);

		var pending = tex.SetTexture(new WWWFile.DownloadPath(srv.Root + "slow/6x2.png", "cleared.png", "1", false), false, true, r => calls.Add("cleared"));
		Assert.False(tex.enabled);
		// ClearTexture while a load is held empties the texture, enables the widget again and
		// leaves the pending result done without success.
		tex.ClearTexture();
		Assert.Null(tex.mainTexture);
		Assert.True(tex.enabled);
		Assert.True(pending.Value.IsDone && !pending.Value.IsSucceed);

		// Releasing the gate lets both held requests answer, yet neither calls back, writes its
		// file or fills the cleared texture.
		srv.Gate.Set();
		Settle();
		Assert.Equal(new[] { "new" }, calls);
		Assert.Null(tex.mainTexture);
		Assert.False(File.Exists(Path.Combine(docs, "old.png")) || File.Exists(Path.Combine(docs, "cleared.png")));
	}

	[Fact]
	public void WaitingReportsProgressAndCallsBackOnceWhenAllAreDone()
	{
		var wait = new WWWFileWaiting();
		int calls = 0;
		wait.Callback = w => calls++;
		wait.Add(Load("4x2.png", "w1.png"));
		wait.Add(Load("slow/4x2.png", "w2.png"));
		wait.Start();
		// There is one fast load and one held load. Once the fast one is done, Progress is 1 of 2
		// and no callback has fired.
		Until(() => wait.DoneCount == 1);
		Assert.Equal(0.5f, wait.Progress);
		Assert.Equal(0, calls);

		// Paused, it counts nothing even when the last download is done.
		wait.IsPaused = true;
		srv.Gate.Set();
		Settle();
		Assert.Equal(1, wait.DoneCount);
		Assert.Equal(0, calls);
		wait.IsPaused = false;
		// Unpausing counts the finished load and calls back exactly once; the Settle that follows
		// checks for no second call.
		Until(() => calls > 0);
		Settle();
		Assert.Equal(1, calls);
		Assert.True(wait.IsDone);
		Assert.Equal(1f, wait.Progress);
	}

	[Fact]
	public void WaitingCancelStopsItsDownloads()
	{
		var wait = new WWWFileWaiting();
		int loaded = 0;
		var ret = Load("slow/4x2.png", "c.png", r => loaded++);
		wait.Add(ret);
		wait.Start();
		// Two frames pass so that the held download is under way before it is cancelled.
		Host.Frame(2);
		wait.Cancel();
		// Cancel at once marks each added result done and not succeeded.
		Assert.True(ret.Value.IsDone && !ret.Value.IsSucceed);

		srv.Gate.Set();
		Settle();
		Assert.Equal(0, loaded);
		Assert.False(File.Exists(Path.Combine(docs, "c.png")));
	}

	[Fact]
	public void LabelImageTextShowsTheDownloadThenReadsItsFile()
	{
		var label = new GameObject("label").AddComponent<UILabel>();
		label.text = "img?url=" + srv.Root + "6x4.png&file=label.png";
		// Text in the img?url=...&file=... form makes an image label, and once loaded its scale
		// takes the image's 6 x 4 size.
		Assert.True(label.IsImageLabel);
		Until(() => label.mainTexture != null);
		Assert.Equal(new Vector3(6, 4, 1), label.cachedTransform.localScale);

		var second = new GameObject("label2").AddComponent<UILabel>();
		second.text = "img?url=" + srv.Root + "6x4.png&file=label.png";
		Until(() => second.mainTexture != null);
		Assert.Equal(6, second.mainTexture.width);
		// The second label with the same file is answered from the saved copy, so there is still
		// one server hit.
		Assert.Equal(1, srv.Hits);
		// An empty file keeps no copy, and the load still ends.
		var unsaved = new GameObject("label3").AddComponent<UILabel>();
		unsaved.text = "img?url=" + srv.Root + "2x2.png&file=";
		Until(() => unsaved.mainTexture != null);
		// Plain text or a newer image while the image still downloads: the download stops, nothing is saved.
		int errors = 0;
		// Any exception logged while the loads below are replaced or released shows up in this
		// count and fails the test.
		Application.LogCallback onLog = (c, s, t) => { if (LogType.Exception == t) errors++; };
		Application.logMessageReceived += onLog;
		var changed = new GameObject("label4").AddComponent<UILabel>();
		changed.text = "img?url=" + srv.Root + "slow/6x4.png&file=changed.png";
		changed.text = "plain";
		var swapped = new GameObject("label5").AddComponent<UILabel>();
		swapped.text = "img?url=" + srv.Root + "slow/6x4.png&file=swapped.png";
		// Replacing the text stops the held download, and the newer 2x2 image is the one that
		// shows.
		swapped.text = "img?url=" + srv.Root + "2x2.png&file=newer.png";
		Until(() => swapped.mainTexture != null);
		srv.Gate.Set();
		Settle();
		Application.logMessageReceived -= onLog;
		Assert.Equal(0, errors);
		Assert.Equal(2, swapped.mainTexture.width);
		Assert.False(File.Exists(Path.Combine(docs, "changed.png")) || File.Exists(Path.Combine(docs, "swapped.png")));
	}
}
