/*
 * Keeps a static, name-keyed list of background tracks, each wrapping a MiniAudioCS object. Create
 * must run once before other calls, and Destroy makes a second Create possible. Preload opens a
 * track without playing it. Play starts a preloaded entry or opens and plays a new one. Update
 * must be polled to drop entries that have finished or become invalid. Streaming entries are
 * addressed through audio.Handle; non-streaming ones use the pcmPlayId/pcmUniqueKey pair captured
 * when they start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class BgmPlayer
{
	/// <summary>
	/// After Create, uses forward slashes and ends with '/', unless it was passed null or empty.
	/// </summary>
	public static string BgmFolder { get; private set; }

	private class BgmData
	{
		public string name;
		public MiniAudioCS audio;
		public bool isLoop;
		public bool isStreaming;
		/// <summary>
		/// True for a preloaded entry that has not been played yet; PlayInternal clears it on the
		/// first Play of that name.
		/// </summary>
		public bool isWait;
		/// <summary>
		/// Stays -1 until a non-streaming play stores the value returned by Play. Stop, PauseAll
		/// and ResumeAll then use it as the handle.
		/// </summary>
		public int pcmPlayId = -1;
		public int pcmUniqueKey = -1;

		public BgmData()
		{
		}

		public void Close()
		{
			// Setting audio to null makes a second Close a no-op.
			if (audio != null)
			{
				audio.Close();
				audio = null;
			}
		}
	};
	private static List<BgmData> BgmList;
	/// <summary>
	/// Holds BgmFolder as a fixed prefix. GetPath cuts the builder back to that length before
	/// appending a name.
	/// </summary>
	private static StringBuilder SB = new StringBuilder(1024);

	public static void Create(string bgmFolder)
	{
		if (BgmList != null)
		{
			// A second Create without Destroy in between is rejected.
			throw new Exception("ERROR: BgmPlayer.Create()");
		}

		BgmFolder = bgmFolder;
		if (BgmFolder != null && 0 < BgmFolder.Length)
		{
			BgmFolder = BgmFolder.Replace('\\', '/');
			// Example: "Sound\\Bgm" becomes "Sound/Bgm" and then "Sound/Bgm/".
			if (BgmFolder[BgmFolder.Length - 1] != '/')
			{
				BgmFolder += '/';
			}
		}
		SB.Length = 0;
		SB.Append(BgmFolder);

		BgmList = new List<BgmData>(64);
	}

	public static void Destroy()
	{
		StopAll();
		// BgmList is nulled only here, which is what lets Create succeed again.
		if (BgmList != null)
		{
			StopAll();	// For safety's sake.
			BgmList = null;
			BgmFolder = string.Empty;
		}
	}

	/// <summary>
	/// Needs Create first. A repeated name adds a second entry, and FindIndex only ever returns the
	/// first one.
	/// </summary>
	public static bool PreloadInternal(string path, string name, bool streaming)
	{
		MiniAudioCS audio = LoadAudio(path, streaming);
		if (audio == null)
		{
			return false;
		}

		BgmData data = new BgmData();
		data.name = name;
		data.audio = audio;
		data.isStreaming = streaming;
		data.isWait = true;
		BgmList.Add(data);
		return true;
	}

	/// <summary>
	/// If the name is already listed, a waiting entry is started and a playing one is returned
	/// unchanged, ignoring loop and volume. Otherwise streaming audio is opened and played in one
	/// step. Non-streaming audio is loaded and then played here so its play id can be stored. For a
	/// preloaded entry, it is this call's streaming argument, not the stored flag, that decides
	/// whether the play id is kept.
	/// </summary>
	private static MiniAudioCS PlayInternal(string path, string name, bool loop, float volume, bool streaming)
	{
		// Exists
		int index = FindIndex(name);
		if (index != -1)
		{
			BgmData data = BgmList[index];
			if (data.isWait)
			{
				data.isWait = false;
				data.isLoop = loop;
				var r = data.audio.Play(volume, 0.5f, 0, loop);
				// A negative result drops the entry. The recursive call then no longer finds the
				// name and opens the file fresh.
				if (r < 0)
				{
					data.Close();
					BgmList.RemoveAt(index);
					return PlayInternal(path, name, loop, volume, streaming);
				}

				if (!streaming)
				{
					data.pcmPlayId = r;
					data.pcmUniqueKey = MiniAudioCS.mina_get_unique_key(data.pcmPlayId);
				}
				return data.audio;
			}
			return data.audio;
		}

		{
			MiniAudioCS audio = (streaming) ? LoadAndPlayStreamingAudio(path, loop, volume) : LoadAudio(path, false);
			if (audio == null)
			{
				return null;
			}

			// Play now
			BgmData data = new BgmData();
			data.name = name;
			data.audio = audio;
			data.isLoop = loop;
			data.isStreaming = streaming;
			if (!streaming)
			{
				data.pcmPlayId = data.audio.Play(volume, 0.5f, 0, loop);
				data.pcmUniqueKey = MiniAudioCS.mina_get_unique_key(data.pcmPlayId);
			}
			data.isWait = false;
			BgmList.Add(data);

			return data.audio;
		}
	}

	/// <summary>
	/// Example: with folder "Sound/Bgm/" and name "title", returns "Sound/Bgm/title".
	/// </summary>
	private static string GetPath(string name, bool useBaseFolder)
	{
		if (useBaseFolder)
		{
			SB.Length = BgmFolder.Length;
			return SB.Append(name).ToString();
		}
		else
		{
			return name;
		}
	}

	public static MiniAudioCS Play(string name, bool loop = true, float volume = 1, bool isStreaming = true, bool useBaseFolder = true)
	{
		return PlayInternal(GetPath(name, useBaseFolder), name, loop, volume, isStreaming);
	}

	/// <summary>
	/// The named entry survives the stop, so if it is already playing it carries on without
	/// restarting.
	/// </summary>
	public static MiniAudioCS PlaySingle(string name, bool loop = true, float volume = 1, bool isStreaming = true, bool useBaseFolder = true)
	{
		StopAllWithoutSelectedBgm(name);
		return Play(name, loop, volume, isStreaming, useBaseFolder);
	}

	public static bool Preload(string name, bool isStreaming = true, bool useBaseFolder = true)
	{
		return PreloadInternal(GetPath(name, useBaseFolder), name, isStreaming);
	}

	public static bool Stop(string name)
	{
		int index = FindIndex(name);
		if (index == -1)
		{
			return false;
		}

		BgmData data = BgmList[index];
		if (data.isStreaming)
		{
			// Native Stop is issued only when the validity check returns 0. The entry is closed
			// and removed either way.
			if (0 == MiniAudioCS.mina_is_valid(data.audio.Handle, data.audio.UniqueKey))
			{
				MiniAudioCS.Stop(data.audio.Handle);
			}
		}
		else
		{
			if (0 == MiniAudioCS.mina_is_valid(data.pcmPlayId, data.pcmUniqueKey))
			{
				MiniAudioCS.Stop(data.pcmPlayId);
			}
		}
		data.Close();
		BgmList.RemoveAt(index);
		return true;
	}

	public static void Update()
	{
		if (BgmList == null || BgmList.Count == 0)
		{
			return;
		}
		// Walking backwards lets RemoveAt run without skipping the next entry.
		for (int i = BgmList.Count - 1; i != -1; --i)
		{
			BgmData data = BgmList[i];
			MiniAudioCS audio = data.audio;
			if (audio.PlayType == MiniAudioCS.PLAYTYPE.PCMFull)
			{
				// A full-PCM entry is dropped when either its buffer or its play instance fails
				// its validity check.
				if (MiniAudioCS.mina_buffer_is_valid(audio.Handle, audio.UniqueKey) != 0 || MiniAudioCS.mina_is_valid(data.pcmPlayId, data.pcmUniqueKey) != 0) 
				{
					data.Close();
					BgmList.RemoveAt(i);
					continue;
				}
			}
			else if (audio.PlayType == MiniAudioCS.PLAYTYPE.PCMStreaming)
			{
				if (MiniAudioCS.mina_is_valid(audio.Handle, audio.UniqueKey) != 0) 
				{
					data.Close();
					BgmList.RemoveAt(i);
					continue;
				}
			}
			else if (audio.Handle == -1)
			{
				data.Close();
				BgmList.RemoveAt(i);
				continue;
			}

			// Looping entries are only removed by the validity checks above or by Stop.
			if (!data.isLoop)
			{
				int state = MiniAudioCS.GetState(data.audio.Handle);
				if (state == -1 ||	// It has been deleted internally.
					state == 103)		// The finishing point has been reached and it will be deleted internally.
				{
					data.Close();
					BgmList.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Also true for preloaded entries that are still waiting to play.
	/// </summary>
	public static bool IsPlaying(string name)
	{
		return -1 != FindIndex(name);
	}

	/// <summary>
	/// Uses string.CompareTo, which compares by current culture, and returns the first match or -1.
	/// </summary>
	public static int FindIndex(string name)
	{
		if (BgmList == null)
		{
			return -1;
		}
		for (int i = 0; i < BgmList.Count; ++i)
		{
			if (name.CompareTo(BgmList[i].name) == 0)
			{
				return i;
			}
		}
		return -1;
	}

	public static int Count { get { return BgmList.Count; } }

	/// <summary>
	/// The index is not range-checked, so an index outside 0..Count-1 throws from the list indexer.
	/// </summary>
	public static MiniAudioCS GetAt(int idx)
	{
		if (BgmList == null)
		{
			return null;
		}
		var bgm = BgmList[idx];
		return bgm.audio;
	}

	public static void StopAll()
	{
		if (BgmList == null)
		{
			return;
		}
		for (int i = BgmList.Count - 1; i != -1; --i)
		{
			// Only closes each entry. It issues none of the validity-checked native Stop calls
			// that Stop(name) makes.
			BgmList[i].Close();
		}
		BgmList.Clear();
	}

	public static void StopAllWithoutSelectedBgm(string without)
	{
		if (BgmList == null)
		{
			return;
		}
		var idx = FindIndex(without);
		if (idx == -1)
		{
			StopAll();
			return;
		}

		var b = BgmList[idx];
		// Taking the kept entry out first shields it from StopAll. Re-adding it makes it the last
		// index.
		BgmList.RemoveAt(idx);
		StopAll();
		BgmList.Add(b);
	}

	public static void PauseAll()
	{
		if (BgmList == null)
		{
			return;
		}
		// Runs Update first so that finished entries are dropped before their handles are paused.
		Update();
		for (int i = BgmList.Count - 1; i != -1; --i)
		{
			if (BgmList[i].audio != null)
			{
				int handle;
				if (BgmList[i].isStreaming)
				{
					handle = BgmList[i].audio.Handle;
				}
				else
				{
					handle = BgmList[i].pcmPlayId;
				}
				MiniAudioCS.Pause(handle);
			}
		}
	}

	public static void ResumeAll()
	{
		if (BgmList == null)
		{
			return;
		}
		Update();
		for (int i = BgmList.Count - 1; i != -1; --i)
		{
			if (BgmList[i].audio != null)
			{
				int handle;
				if (BgmList[i].isStreaming)
				{
					handle = BgmList[i].audio.Handle;
				}
				else
				{
					handle = BgmList[i].pcmPlayId;
				}
				MiniAudioCS.Resume(handle);
			}
		}
	}

	private static MiniAudioCS LoadAndPlayStreamingAudio(string path, bool isLoop, float volume)
	{
		MiniAudioCS audio = null;
		if (null != (audio = MiniAudioCS.OpenOneshot(path, true)))
		{
			// The result of Play is not checked here; a null is returned only when opening fails.
			audio.Play(volume, 0.5f, 0, (isLoop));
		}
		return audio;
	}

	private static MiniAudioCS LoadAudio(string path, bool streaming)
	{
		return MiniAudioCS.OpenOneshot(path, streaming);
	}
}
