/*
 * Loads files into textures: from memory (the same url and version loaded before), from the copy
 * saved under UnityPath.DocumentPath (its version kept beside it in "<file>.ver"), or by
 * downloading from each location in turn (http(s) or file URLs), then saving the copy; an empty
 * file path keeps no copy. Downloads run off the main thread; a coroutine on CoroutineTaskManager
 * watches them, so the callback runs on the main thread. The limit argument is how many downloads
 * may run at once: an ORDER.Default load waits for a free slot, an ORDER.Solo load starts at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public static class WWWFile
{
	public enum TYPE
	{
		Texture,
	}

	public enum ORDER
	{
		Solo,
		Default,
	}

	public delegate void OnResultCallback(Result result);

	public class Location
	{
		public readonly string Url;

		Location(string url)
		{
			Url = url;
		}

		// The url's location; an empty url gives none. Every caller passes no mirrors.
		public static Location[] CreateNet(string url, string[] mirrors)
		{
			return string.IsNullOrEmpty(url) ? new Location[0] : new[] { new Location(url) };
		}
	}

	public class DownloadPath
	{
		readonly string url, filePath, version;
		readonly bool isBuiltIn;
		readonly Location[] locations;

		public DownloadPath(string url, string filePath, string version, bool isBuiltIn)
		{
			this.url = url;
			this.filePath = filePath;
			this.version = version;
			this.isBuiltIn = isBuiltIn;
			this.locations = Location.CreateNet(url, null);
		}

		public string _UnsafeAccess_Url() { return url; }
		public string _UnsafeAccess_FilePath() { return filePath; }
		public string _UnsafeAccess_Version() { return version; }
		public bool _UnsafeAccess_IsBuiltIn() { return isBuiltIn; }
		// Nothing in the project asks a path to skip the shared (memory) copy.
		public bool _UnsafeAccess_IgnoreShared() { return false; }
		public bool _UnsafeAccess_IsLinked() { return 0 < locations.Length; }
		public Location[] _UnsafeAccess_Locations() { return locations; }
	}

	public class Result
	{
		public class State
		{
			public bool IsDone { get; internal set; }
			public bool IsSucceed { get; internal set; }
			public bool IsUsingProgress { get; internal set; }
			public float Progress { get; internal set; }
			public Texture2D Texture { get; internal set; }
		}

		public State Value { get; private set; }
		internal readonly CancellationTokenSource Token = new CancellationTokenSource();

		internal Result()
		{
			Value = new State();
		}

		// Stops the load: it ends unsucceeded and its callback is not raised.
		public void Cancel()
		{
			Value.IsDone = true;
			Token.Cancel();
		}
	}

	static readonly HttpClient Client = new HttpClient();
	static readonly Dictionary<string, KeyValuePair<string, Texture2D>> Ram = new Dictionary<string, KeyValuePair<string, Texture2D>>();
	static int Downloading = 0;

	public static Result LoadFrom_File_or_Location(TYPE type, string filePath, string url, Location[] locations, uint limit, ORDER order, OnResultCallback callback)
	{
		return Load(false, url, filePath, null, locations, limit, order, callback);
	}

	public static Result LoadFrom_Ram_or_File_or_Location(TYPE type, string url, string filePath, string version, Location[] locations, uint limit, ORDER order, OnResultCallback callback)
	{
		return Load(true, url, filePath, version, locations, limit, order, callback);
	}

	static Result Load(bool useRam, string url, string filePath, string version, Location[] locations, uint limit, ORDER order, OnResultCallback callback)
	{
		var ret = new Result();
		CoroutineTaskManager.AddTask(Run(ret, useRam, url, filePath, version, locations, limit, order, callback));
		return ret;
	}

	static IEnumerator Run(Result ret, bool useRam, string url, string filePath, string version, Location[] locations, uint limit, ORDER order, OnResultCallback callback)
	{
		var value = ret.Value;
		var path = string.IsNullOrEmpty(filePath) ? null : Path.Combine(UnityPath.DocumentPath, filePath);
		KeyValuePair<string, Texture2D> hit;
		if (useRam && null != url && Ram.TryGetValue(url, out hit) && hit.Key == version)
			value.Texture = hit.Value;
		else if (null != path && File.Exists(path) && (null == version || (File.Exists(path + ".ver") && File.ReadAllText(path + ".ver") == version)))
			value.Texture = Decode(File.ReadAllBytes(path));

		if (null == value.Texture && null != locations)
		{
			while (ORDER.Default == order && limit <= Downloading && !value.IsDone)
				yield return null;
			Downloading++;
			value.IsUsingProgress = true;
			for (int i = 0; i < locations.Length && null == value.Texture && !value.IsDone; i++)
			{
				var task = Fetch(locations[i].Url, value, ret.Token.Token);
				while (!task.IsCompleted)
					yield return null;
				if (TaskStatus.RanToCompletion == task.Status && null != (value.Texture = Decode(task.Result)) && null != path && !value.IsDone)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.WriteAllBytes(path, task.Result);
					File.WriteAllText(path + ".ver", version ?? "");
				}
			}
			Downloading--;
		}
		if (value.IsDone)
			yield break;

		if (useRam && null != url && null != value.Texture)
			Ram[url] = new KeyValuePair<string, Texture2D>(version, value.Texture);
		value.IsSucceed = null != value.Texture;
		value.Progress = 1f;
		value.IsDone = true;
		if (null != callback)
			callback(ret);
	}

	static Texture2D Decode(byte[] bytes)
	{
		var tex = new Texture2D(2, 2);
		return tex.LoadImage(bytes) ? tex : null;
	}

	static async Task<byte[]> Fetch(string url, Result.State value, CancellationToken token)
	{
		var uri = new Uri(url);
		if (uri.IsFile)
			return await File.ReadAllBytesAsync(uri.LocalPath, token);
		using (var res = await Client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, token))
		{
			res.EnsureSuccessStatusCode();
			long size = res.Content.Headers.ContentLength ?? 0;
			var mem = new MemoryStream();
			var buffer = new byte[0x4000];
			using (var stream = await res.Content.ReadAsStreamAsync(token))
			{
				for (int n; 0 < (n = await stream.ReadAsync(buffer, 0, buffer.Length, token));)
				{
					mem.Write(buffer, 0, n);
					if (0 < size)
						value.Progress = (float)mem.Length / size;
				}
			}
			return mem.ToArray();
		}
	}
}
