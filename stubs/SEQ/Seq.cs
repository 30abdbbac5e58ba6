// Stand-in for the SEQ native sequencer engine: contexts read from plain text data, tick/second math, sequencers on UnityEngine.Time.
/*
 * Data (UTF-8 text, one record a line, fields split by blanks, '#' starts a comment):
 *   seq <resolution>               first record: ticks per beat
 *   tempo <tick> <bpm> <beats>     tempo change with beats per measure; the first at tick 0, then rising
 *   object <value>                 an object
 *   channel <value>                a channel of the last object
 *   event <tick> <length> <value>  an event of the last channel
 * Ids are each kind's record order from 0. The data ends at the last event's end (at least the last
 * tempo's tick). Measures start at each tempo change; the one before a change is cut short there.
 * Opening answers -1 when the source can't be read, -2 when its data is bad; other calls -1 for a bad id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;

namespace SEQ
{
	public struct SEQInfo { public int resolution, totalTick, tempoCount, objectCount, channelCount, eventCount, measureCount; public double totalSec; }
	public struct SEQTempo { public int id, tick, beatsPerMeasure; public float bpm; public double sec; }
	public struct SEQObject { public int id, value; }
	public struct SEQChannel { public int id, objectId, value; }
	public struct SEQEvent { public int id, channelId, tick, length, value; }
	public struct SEQMeasure { public int id, tempoId, tick, length; }

	public static class APIHandle
	{
		public static class TORVORO_SEQ_SEQUENCER_STATE
		{
			public const int TORVORO_SEQ_SEQUENCER_STATE_STOP = 0;
			public const int TORVORO_SEQ_SEQUENCER_STATE_PLAY = 1;
			public const int TORVORO_SEQ_SEQUENCER_STATE_PAUSE = 2;
		}
	}

	public static class NativeStringConverter
	{
		// UTF-8 bytes, zero-terminated, in native memory; length without the terminator.
		public static IntPtr ToNativeMBCS(string s, out int length)
		{
			var bytes = Encoding.UTF8.GetBytes(s);
			length = bytes.Length;
			var p = Marshal.AllocHGlobal(length + 1);
			Marshal.Copy(bytes, 0, p, length);
			Marshal.WriteByte(p, length, 0);
			return p;
		}

		public static void FreeNativeStr(IntPtr p)
		{
			Marshal.FreeHGlobal(p);
		}
	}

	public static unsafe class seq
	{
		const int STOP = APIHandle.TORVORO_SEQ_SEQUENCER_STATE.TORVORO_SEQ_SEQUENCER_STATE_STOP;
		const int PLAY = APIHandle.TORVORO_SEQ_SEQUENCER_STATE.TORVORO_SEQ_SEQUENCER_STATE_PLAY;
		const int PAUSE = APIHandle.TORVORO_SEQ_SEQUENCER_STATE.TORVORO_SEQ_SEQUENCER_STATE_PAUSE;

		class Context
		{
			public SEQInfo* info;
			public SEQTempo* tempos;
			public SEQObject* objects;
			public SEQChannel* channels;
			public SEQEvent* events;
			public SEQMeasure* measures;
		}

		class Sequencer
		{
			public int context, start, capacity, state;
			public double tick;
			public float last;
			public List<int> view = new List<int>();
		}

		static readonly Dictionary<int, Context> contexts = new Dictionary<int, Context>();
		static readonly Dictionary<int, Sequencer> sequencers = new Dictionary<int, Sequencer>();
		static readonly Dictionary<int, Stream> streams = new Dictionary<int, Stream>();
		static int next;

		// The host's side: registers a stream that seq_context_open_from_stream reads from its position.
		public static int RegisterStream(Stream stream)
		{
			streams[next] = stream;
			return next++;
		}

		public static int seq_context_open_from_stream(int streamId)
		{
			Stream s;
			return Open(streams.TryGetValue(streamId, out s) ? Read(() => { var m = new MemoryStream(); s.CopyTo(m); return m.ToArray(); }) : null);
		}

		public static int seq_context_open_from_file(int length, IntPtr path)
		{
			return Open(Read(() => File.ReadAllBytes(Marshal.PtrToStringUTF8(path, length))));
		}

		public static int seq_context_open_from_uri(int length, IntPtr uri)
		{
			return Open(Read(() =>
			{
				var u = new Uri(Marshal.PtrToStringUTF8(uri, length));
				if (u.IsFile)
					return File.ReadAllBytes(u.LocalPath);
				using (var http = new HttpClient())
					return http.GetByteArrayAsync(u).Result;
			}));
		}

		public static int seq_context_open_advanced(int source, int workSize, int flags, int size, int offset, IntPtr data)
		{
			var bytes = new byte[size];
			Marshal.Copy(data + offset, bytes, 0, size);
			return Open(bytes);
		}

		static byte[] Read(Func<byte[]> read)
		{
			try { return read(); }
			catch (Exception) { return null; }
		}

		static int Open(byte[] data)
		{
			if (data == null)
				return -1;
			int res = 0, total = 0;
			var tempos = new List<SEQTempo>();
			var objects = new List<SEQObject>();
			var channels = new List<SEQChannel>();
			var events = new List<SEQEvent>();
			var ci = CultureInfo.InvariantCulture;
			try
			{
				foreach (var line in Encoding.UTF8.GetString(data).Split('\n'))
				{
					var f = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					if (f.Length == 0)
						continue;
					int a = f.Length > 1 ? int.Parse(f[1], ci) : 0;
					if (res == 0 ? f[0] + f.Length != "seq2" || a <= 0 : f[0] == "seq")
						return -2;
					switch (f[0] + f.Length)
					{
					case "seq2":
						res = a;
						break;
					case "tempo4":
						var t = new SEQTempo { id = tempos.Count, tick = a, bpm = float.Parse(f[2], ci), beatsPerMeasure = int.Parse(f[3], ci) };
						if (t.bpm <= 0 || t.beatsPerMeasure <= 0 || (tempos.Count == 0 ? a != 0 : a <= tempos[tempos.Count - 1].tick))
							return -2;
						if (t.id > 0)
						{
							var p = tempos[t.id - 1];
							t.sec = p.sec + (a - p.tick) * 60.0 / (p.bpm * res);
						}
						tempos.Add(t);
						total = a;
						break;
					case "object2":
						objects.Add(new SEQObject { id = objects.Count, value = a });
						break;
					case "channel2":
						if (objects.Count == 0)
							return -2;
						channels.Add(new SEQChannel { id = channels.Count, objectId = objects.Count - 1, value = a });
						break;
					case "event4":
						var e = new SEQEvent { id = events.Count, channelId = channels.Count - 1, tick = a, length = int.Parse(f[2], ci), value = int.Parse(f[3], ci) };
						if (channels.Count == 0 || a < 0 || e.length < 0)
							return -2;
						events.Add(e);
						break;
					default:
						return -2;
					}
				}
			}
			catch (Exception ex) when (ex is FormatException || ex is OverflowException)
			{
				return -2;
			}
			if (tempos.Count == 0)
				return -2;
			foreach (var e in events)
				total = Math.Max(total, e.tick + e.length);
			var measures = new List<SEQMeasure>();
			for (int i = 0; i < tempos.Count; i++)
			{
				int len = tempos[i].beatsPerMeasure * res;
				bool last = i + 1 == tempos.Count;
				int end = last ? Math.Max(total, tempos[i].tick + 1) : tempos[i + 1].tick;
				for (int t = tempos[i].tick; t < end; t += len)
					measures.Add(new SEQMeasure { id = measures.Count, tempoId = i, tick = t, length = last ? len : Math.Min(len, end - t) });
			}
			var info = new List<SEQInfo> { new SEQInfo { resolution = res, totalTick = total, tempoCount = tempos.Count, objectCount = objects.Count, channelCount = channels.Count, eventCount = events.Count, measureCount = measures.Count } };
			var c = new Context { info = Native(info), tempos = Native(tempos), objects = Native(objects), channels = Native(channels), events = Native(events), measures = Native(measures) };
			c.info->totalSec = TickToSec(c, total);
			contexts[next] = c;
			return next++;
		}

		static T* Native<T>(List<T> list) where T : unmanaged
		{
			var p = (T*)Marshal.AllocHGlobal(sizeof(T) * Math.Max(1, list.Count));
			for (int i = 0; i < list.Count; i++)
				p[i] = list[i];
			return p;
		}

		public static void seq_context_close(int contextId)
		{
			Context c;
			if (!contexts.TryGetValue(contextId, out c))
				return;
			contexts.Remove(contextId);
			foreach (var p in new IntPtr[] { (IntPtr)c.info, (IntPtr)c.tempos, (IntPtr)c.objects, (IntPtr)c.channels, (IntPtr)c.events, (IntPtr)c.measures })
				Marshal.FreeHGlobal(p);
		}

		static Context Find(int contextId)
		{
			Context c;
			return contexts.TryGetValue(contextId, out c) ? c : null;
		}

		public static IntPtr seq_context_get_info(int contextId)
		{
			var c = Find(contextId);
			return c == null ? IntPtr.Zero : (IntPtr)c.info;
		}

		static IntPtr At<T>(T* table, int count, int id) where T : unmanaged
		{
			return 0 <= id && id < count ? (IntPtr)(table + id) : IntPtr.Zero;
		}

		public static IntPtr seq_context_get_tempo(int contextId, int tempoId)
		{
			var c = Find(contextId);
			return c == null ? IntPtr.Zero : At(c.tempos, c.info->tempoCount, tempoId);
		}

		public static IntPtr seq_context_get_object(int contextId, int objectId)
		{
			var c = Find(contextId);
			return c == null ? IntPtr.Zero : At(c.objects, c.info->objectCount, objectId);
		}

		public static IntPtr seq_context_get_channel(int contextId, int channelId)
		{
			var c = Find(contextId);
			return c == null ? IntPtr.Zero : At(c.channels, c.info->channelCount, channelId);
		}

		public static IntPtr seq_context_get_event(int contextId, int eventId)
		{
			var c = Find(contextId);
			return c == null ? IntPtr.Zero : At(c.events, c.info->eventCount, eventId);
		}

		public static IntPtr seq_context_get_measure(int contextId, int measureId)
		{
			var c = Find(contextId);
			return c == null ? IntPtr.Zero : At(c.measures, c.info->measureCount, measureId);
		}

		// The tempo and the measure in force at a tick.
		static SEQTempo TempoAt(Context c, double tick)
		{
			int i = c.info->tempoCount - 1;
			while (i > 0 && c.tempos[i].tick > tick)
				i--;
			return c.tempos[i];
		}

		static SEQMeasure MeasureAt(Context c, double tick)
		{
			int i = c.info->measureCount - 1;
			while (i > 0 && c.measures[i].tick > tick)
				i--;
			return c.measures[i];
		}

		static double TickToSec(Context c, double tick)
		{
			var t = TempoAt(c, tick);
			return t.sec + (tick - t.tick) * 60.0 / (t.bpm * c.info->resolution);
		}

		static double SecToTick(Context c, double sec)
		{
			int i = c.info->tempoCount - 1;
			while (i > 0 && c.tempos[i].sec > sec)
				i--;
			var t = c.tempos[i];
			return t.tick + (sec - t.sec) * t.bpm * c.info->resolution / 60.0;
		}

		public static float seq_calc_convert_tick_to_sec(int contextId, int tick)
		{
			var c = Find(contextId);
			return c == null || tick < 0 ? -1 : (float)TickToSec(c, tick);
		}

		public static int seq_calc_convert_sec_to_tick(int contextId, float sec)
		{
			var c = Find(contextId);
			return c == null || sec < 0 ? -1 : (int)Math.Floor(SecToTick(c, sec));
		}

		public static int seq_sequencer_open(int contextId, int tick, int viewEventCapacity)
		{
			if (Find(contextId) == null || tick < 0 || viewEventCapacity < 0)
				return -1;
			sequencers[next] = new Sequencer { context = contextId, start = tick, tick = tick, capacity = viewEventCapacity };
			return next++;
		}

		public static void seq_sequencer_close(int seqId)
		{
			sequencers.Remove(seqId);
		}

		static Sequencer Seq(int seqId)
		{
			Sequencer s;
			return sequencers.TryGetValue(seqId, out s) && contexts.ContainsKey(s.context) ? s : null;
		}

		public static int seq_sequencer_state(int seqId)
		{
			var s = Seq(seqId);
			return s == null ? -1 : s.state;
		}

		public static int seq_sequencer_play(int seqId)
		{
			var s = Seq(seqId);
			if (s == null)
				return -1;
			if (s.state != PLAY)
				s.last = UnityEngine.Time.time;
			s.state = PLAY;
			return 0;
		}

		public static int seq_sequencer_pause(int seqId)
		{
			var s = Seq(seqId);
			if (s == null || s.state != PLAY)
				return -1;
			s.state = PAUSE;
			return 0;
		}

		// Stops and goes back to the tick the sequencer was opened at.
		public static int seq_sequencer_stop(int seqId)
		{
			var s = Seq(seqId);
			if (s == null)
				return -1;
			s.state = STOP;
			s.tick = s.start;
			return 0;
		}

		public static int seq_sequencer_seek(int seqId, int tick)
		{
			var s = Seq(seqId);
			if (s == null || tick < 0)
				return -1;
			s.tick = tick;
			return 0;
		}

		// Advances a playing sequencer by the time since the last update; it stops at the end of the data.
		public static int seq_sequencer_update(int seqId)
		{
			var s = Seq(seqId);
			if (s == null)
				return -1;
			if (s.state == PLAY)
			{
				var c = contexts[s.context];
				var now = UnityEngine.Time.time;
				s.tick = Math.Min(SecToTick(c, TickToSec(c, s.tick) + (now - s.last)), c.info->totalTick);
				s.last = now;
				if (s.tick >= c.info->totalTick)
					s.state = STOP;
			}
			return (int)s.tick;
		}

		// The position, worked out by get from the context and the current real tick; -1 for a bad id.
		static double Get(int seqId, Func<Context, double, double> get)
		{
			var s = Seq(seqId);
			return s == null ? -1 : get(contexts[s.context], s.tick);
		}

		public static int seq_sequencer_get_cur_tick(int seqId) { return (int)Get(seqId, (c, t) => t); }
		public static double seq_sequencer_get_cur_tick_real(int seqId) { return Get(seqId, (c, t) => t); }
		public static float seq_sequencer_get_cur_sec(int seqId) { return (float)Get(seqId, TickToSec); }
		public static int seq_sequencer_get_cur_ms(int seqId) { return (int)Get(seqId, (c, t) => Math.Floor(TickToSec(c, t) * 1000)); }
		public static double seq_sequencer_get_cur_normalized_time(int seqId) { return Get(seqId, (c, t) => c.info->totalTick == 0 ? 0 : t / c.info->totalTick); }
		public static float seq_sequencer_get_cur_measure(int seqId) { return (float)Get(seqId, (c, t) => { var m = MeasureAt(c, t); return m.id + (t - m.tick) / m.length; }); }
		public static float seq_sequencer_get_cur_beat(int seqId) { return (float)Get(seqId, (c, t) => t / c.info->resolution); }
		public static int seq_sequencer_get_cur_tick_in_beat(int seqId) { return (int)Get(seqId, (c, t) => ((int)t - MeasureAt(c, t).tick) % c.info->resolution); }
		public static float seq_sequencer_get_cur_beat_in_measure(int seqId) { return (float)Get(seqId, (c, t) => (t - MeasureAt(c, t).tick) / c.info->resolution); }
		public static int seq_sequencer_get_cur_tick_in_measure(int seqId) { return (int)Get(seqId, (c, t) => (int)t - MeasureAt(c, t).tick); }
		public static float seq_sequencer_get_cur_measure_in_tempo(int seqId) { return (float)Get(seqId, (c, t) => { var p = TempoAt(c, t); return (t - p.tick) / (p.beatsPerMeasure * c.info->resolution); }); }
		public static float seq_sequencer_get_cur_beat_in_tempo(int seqId) { return (float)Get(seqId, (c, t) => (t - TempoAt(c, t).tick) / c.info->resolution); }
		public static int seq_sequencer_get_cur_tick_in_tempo(int seqId) { return (int)Get(seqId, (c, t) => (int)t - TempoAt(c, t).tick); }
		public static float seq_sequencer_get_cur_measure_timing_01(int seqId) { return (float)Get(seqId, (c, t) => { var m = MeasureAt(c, t); return (t - m.tick) / m.length; }); }
		public static float seq_sequencer_get_cur_beat_timing_01(int seqId) { return (float)Get(seqId, (c, t) => (t - MeasureAt(c, t).tick) % c.info->resolution / c.info->resolution); }
		public static int seq_sequencer_get_cur_tempo_id(int seqId) { return (int)Get(seqId, (c, t) => TempoAt(c, t).id); }

		// Collects (up to the capacity) the events overlapping [tickStart, tickStart + duration), but the one of
		// beforeStartEventId; a paused sequencer collects only when isSkip. True when it collected any.
		public static bool seq_sequencer_view_event(int seqId, int tickStart, int duration, bool isSkip, int beforeStartEventId)
		{
			var s = Seq(seqId);
			if (s == null)
				return false;
			s.view.Clear();
			if (s.state == PAUSE && !isSkip)
				return false;
			var c = contexts[s.context];
			for (int i = 0; i < c.info->eventCount && s.view.Count < s.capacity; i++)
			{
				var e = c.events[i];
				if (i != beforeStartEventId && e.tick < tickStart + duration && (e.tick + e.length > tickStart || e.tick >= tickStart))
					s.view.Add(i);
			}
			return s.view.Count > 0;
		}

		public static int seq_sequencer_view_event_count(int seqId)
		{
			var s = Seq(seqId);
			return s == null ? -1 : s.view.Count;
		}

		public static int seq_sequencer_view_event_id(int seqId, int index)
		{
			var s = Seq(seqId);
			return s == null || index < 0 || index >= s.view.Count ? -1 : s.view[index];
		}
	}
}
