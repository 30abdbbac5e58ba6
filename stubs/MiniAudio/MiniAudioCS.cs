// Stand-in for the MiniAudioCS native audio engine and its device: PCM WAV buffers, streams and voices timed by the engine's Time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class MiniAudioCS
{
	public enum PLAYTYPE { PCMFull, PCMStreaming }

	private const int READY = 100, PLAYING = 101, PAUSED = 102, END = 103;

	// A PCM buffer, a stream, or a voice playing a buffer.
	private class Sound
	{
		public int key, state = READY;
		public float length, pos, since;
		public bool loop;
		public Sound buffer;
	}

	private static readonly List<Sound> Sounds = new List<Sound>();	// index = id, null = free
	private static int LastKey;

	public int Handle { get; private set; }
	public int UniqueKey { get; private set; }
	public PLAYTYPE PlayType { get; private set; }

	public static MiniAudioCS OpenOneshot(string path, bool streaming)
	{
		float length = WavLength(path);
		if (length < 0)
		{
			return null;
		}
		Sound s = new Sound { length = length };
		return new MiniAudioCS { Handle = Add(s), UniqueKey = s.key, PlayType = streaming ? PLAYTYPE.PCMStreaming : PLAYTYPE.PCMFull };
	}

	/// <summary>
	/// Volume, pan and x are ignored here and no sound is made; a voice's progress is only worked
	/// out from Time. This differs from a real engine, which plays the buffer at that volume and
	/// pan.
	/// </summary>
	public int Play(float volume, float pan, float x, bool loop)
	{
		Sound s = Find(Handle, UniqueKey);
		if (s == null)
		{
			return -1;
		}
		int id = Handle;
		if (PlayType == PLAYTYPE.PCMFull)
		{
			s = new Sound { length = s.length, buffer = s };
			id = Add(s);
		}
		s.loop = loop;
		s.pos = 0;
		s.since = Time.time;
		s.state = PLAYING;
		return id;
	}

	// Frees the buffer or stream and the voices playing it.
	public void Close()
	{
		Sound s = Find(Handle, UniqueKey);
		for (int i = 0; s != null && i < Sounds.Count; ++i)
		{
			if (Sounds[i] == s || (Sounds[i] != null && Sounds[i].buffer == s))
			{
				Sounds[i] = null;
			}
		}
		Handle = -1;
	}

	public static int mina_get_unique_key(int id)
	{
		Sound s = At(id);
		return s != null ? s.key : -1;
	}

	public static int mina_is_valid(int id, int key)
	{
		Sound s = Find(id, key);
		return s != null && Tick(s) != END ? 0 : -1;
	}

	public static int mina_buffer_is_valid(int handle, int key)
	{
		return mina_is_valid(handle, key);
	}

	public static void Stop(int id)
	{
		if (At(id) != null)
		{
			Sounds[id] = null;
		}
	}

	public static void Pause(int id)
	{
		Sound s = At(id);
		if (s != null && Tick(s) == PLAYING)
		{
			s.pos += Time.time - s.since;
			s.state = PAUSED;
		}
	}

	public static void Resume(int id)
	{
		Sound s = At(id);
		if (s != null && s.state == PAUSED)
		{
			s.since = Time.time;
			s.state = PLAYING;
		}
	}

	// -1 when gone; END once when it reached its end, and then it is gone.
	public static int GetState(int id)
	{
		Sound s = At(id);
		if (s == null)
		{
			return -1;
		}
		if (Tick(s) == END)
		{
			Sounds[id] = null;
		}
		return s.state;
	}

	private static int Tick(Sound s)
	{
		if (s.state == PLAYING && !s.loop && s.length <= s.pos + Time.time - s.since)
		{
			s.state = END;
		}
		return s.state;
	}

	private static Sound At(int id)
	{
		return 0 <= id && id < Sounds.Count ? Sounds[id] : null;
	}

	private static Sound Find(int id, int key)
	{
		Sound s = At(id);
		return s != null && s.key == key ? s : null;
	}

	private static int Add(Sound s)
	{
		s.key = ++LastKey;
		int id = Sounds.IndexOf(null);
		if (id == -1)
		{
			id = Sounds.Count;
			Sounds.Add(s);
		}
		else
		{
			Sounds[id] = s;
		}
		return id;
	}

	// Seconds of a PCM WAV file from its header; -1 when it is missing or not one.
	private static float WavLength(string path)
	{
		try
		{
			using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
			{
				string riff = Tag(r);
				r.ReadInt32();
				if (riff != "RIFF" || Tag(r) != "WAVE")
				{
					return -1;
				}
				int byteRate = 0;
				while (true)
				{
					string tag = Tag(r);
					long size = r.ReadUInt32();
					if (tag == "data")
					{
						return 0 < byteRate ? (float)size / byteRate : -1;
					}
					if (tag == "fmt ")
					{
						if (r.ReadInt16() != 1)
						{
							return -1;	// not PCM
						}
						r.ReadInt16();
						r.ReadInt32();
						byteRate = r.ReadInt32();
						size -= 12;
					}
					r.BaseStream.Seek(size + (size & 1), SeekOrigin.Current);
				}
			}
		}
		catch (Exception)
		{
			return -1;
		}
	}

	private static string Tag(BinaryReader r)
	{
		return Encoding.ASCII.GetString(r.ReadBytes(4));
	}
}
