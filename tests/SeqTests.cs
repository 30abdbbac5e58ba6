/*
 * Tests SeqContext, which loads a line-based sequence of tempos, objects, channels and events from
 * a file, memory, a registered stream or a URI, and SeqSequencer, which plays a context against
 * Host time and reports its position in ticks, seconds, measures and beats. The data has 480 ticks
 * per beat and two tempo sections, so every conversion has to change rate at tick 1920. Contexts
 * and sequencers can both be looked up by id through Link; after a context is closed, a linked
 * view's Info becomes null.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SEQ;
using UnityEngine;
using Xunit;

public unsafe class SeqTests
{
	// 120 bpm in 4/4 up to tick 1920 (2 s), then 60 bpm in 3/4; the data ends at tick 2880 (4 s).
	const string Data = "seq 480\ntempo 0 120 4\ntempo 1920 60 3 # slower\nobject 7\nchannel 1\nevent 0 480 10\nevent 960 1920 11\nchannel 2\nevent 2880 0 12\n";

	/// <summary>
	/// Opens the shared data from memory; the caller closes the context.
	/// </summary>
	static SeqContext Opened()
	{
		var context = new SeqContext();
		context.OpenFromMemory(Encoding.UTF8.GetBytes(Data));
		return context;
	}

	[Fact]
	public void ContextOpensFromFileAndAnswersLookupsUntilClosed()
	{
		var path = Path.Combine(Path.GetTempPath(), "seq-" + Guid.NewGuid() + ".txt");
		File.WriteAllText(path, Data);
		var context = new SeqContext();
		context.Open(path);
		File.Delete(path);

		Assert.True(context.IsOpened);
		// Total seconds: 1920 ticks at 120 bpm is 2 s, plus 960 ticks at 60 bpm, which is 2 beats
		// or 2 s. There are two measures, 1920 ticks in 4/4 and 1440 in 3/4. Out-of-range indices
		// return null.
		Assert.Equal(480, context.Info->resolution);
		Assert.Equal(2880, context.Info->totalTick);
		Assert.Equal(4.0, context.Info->totalSec, 5);
		Assert.Equal(3, context.Info->eventCount);
		Assert.Equal(60f, context.GetTempo(1)->bpm);
		Assert.Equal(7, context.GetObject(0)->value);
		Assert.Equal(0, context.GetChannel(1)->objectId);
		Assert.Equal(1, context.GetEvent(2)->channelId);
		Assert.Equal(1920, context.GetEvent(1)->length);
		Assert.Equal(2, context.Info->measureCount);
		Assert.Equal(1440, context.GetMeasure(1)->length);
		Assert.True(context.GetEvent(3) == null && context.GetTempo(-1) == null);

		// Link with the context's id gives a second view of the same data; an unknown id gives
		// null.
		var linked = SeqContext.Link(context.ContextId);
		Assert.Equal(2880, linked.Info->totalTick);
		Assert.Null(SeqContext.Link(-1));

		context.Close();
		Assert.False(context.IsOpened);
		Assert.True(linked.Info == null);
	}

	[Fact]
	public void ContextOpensFromMemoryStreamAndUris()
	{
		var bytes = Encoding.UTF8.GetBytes(Data);
		var path = Path.Combine(Path.GetTempPath(), "seq-" + Guid.NewGuid() + ".txt");
		File.WriteAllBytes(path, bytes);
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		// A one-shot HTTP server on loopback reads request lines up to the blank one, then returns
		// the data and closes.
		var serve = Task.Run(() =>
		{
			using (var client = listener.AcceptTcpClient())
			{
				var stream = client.GetStream();
				var reader = new StreamReader(stream);
				while (reader.ReadLine() != "") { }
				stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n"));
				stream.Write(bytes);
			}
		});

		var contexts = new[] { new SeqContext(), new SeqContext(), new SeqContext(), new SeqContext() };
		contexts[0].OpenFromMemory(bytes);
		// RegisterStream returns a handle that Open accepts; an unregistered number such as 12345
		// throws below.
		contexts[1].Open(seq.RegisterStream(new MemoryStream(bytes)));
		contexts[2].OpenFromUri(new Uri(path).AbsoluteUri);
		contexts[3].OpenFromUri("http://" + listener.LocalEndpoint + "/data.seq");
		serve.Wait();
		listener.Stop();
		File.Delete(path);

		foreach (var context in contexts)
		{
			Assert.Equal(2880, context.Info->totalTick);
			Assert.Equal(12, context.GetEvent(2)->value);
			context.Close();
		}
	}

	[Fact]
	public void OpenThrowsOnMissingSourceOrBadData()
	{
		var context = new SeqContext();
		Assert.Throws<Exception>(() => context.Open(Path.Combine(Path.GetTempPath(), "no-such-" + Guid.NewGuid())));
		Assert.Throws<Exception>(() => context.Open(12345));
		// Bad inputs: no seq header, a bpm that is not a number, and an event line with no object
		// or channel before it.
		Assert.Throws<Exception>(() => context.OpenFromMemory(Encoding.UTF8.GetBytes("tempo 0 120 4\n")));
		Assert.Throws<Exception>(() => context.OpenFromMemory(Encoding.UTF8.GetBytes("seq 480\ntempo 0 fast 4\n")));
		Assert.Throws<Exception>(() => context.OpenFromMemory(Encoding.UTF8.GetBytes("seq 480\ntempo 0 120 4\nevent 0 1 1\n")));
		Assert.False(context.IsOpened);
	}

	[Fact]
	public void TickAndSecondConvertAcrossTempoChange()
	{
		var context = Opened();
		// 960 ticks at 120 bpm is 1 s; tick 2400 is 2 s up to 1920 plus 480 ticks at 60 bpm, 1 s
		// more, for 3 s. Negative seconds give −1.
		Assert.Equal(1f, context.TickToSec(960));
		Assert.Equal(3f, context.TickToSec(2400));
		Assert.Equal(960, context.SecToTick(1f));
		Assert.Equal(2400, context.SecToTick(3f));
		Assert.Equal(-1, context.SecToTick(-1f));
		context.Close();
	}

	[Fact]
	public void SequencerPlaysPausesStopsAndEndsWithTime()
	{
		Host.Reset();
		// Each frame advances 0.5 s, so two frames are 1 s, or 960 ticks in the first tempo.
		Host.FrameStep = 0.5f;
		var context = Opened();
		var sequencer = new SeqSequencer();
		sequencer.Open(context, 0, 4);
		Assert.True(sequencer.IsStopped());

		Assert.True(sequencer.Play());
		Host.Frame(2);
		Assert.Equal(960, sequencer.Update());
		Assert.True(sequencer.IsPlaying());
		Assert.Equal(1000, sequencer.Ms);

		Assert.True(sequencer.Pause());
		Host.Frame(2);
		// While paused, frames pass but the tick stays at 960.
		sequencer.Update();
		Assert.True(sequencer.IsPaused());
		Assert.Equal(960, sequencer.Tick);

		sequencer.Play();
		// Four more frames add 2 s, bringing the time to 3 s, tick 2400.
		Host.Frame(4);
		sequencer.Update();
		Assert.Equal(2400, sequencer.Tick);
		Assert.Equal(3f, sequencer.Sec);

		// Another 2 s passes the 4 s end, so the sequencer stops with normalized time 1.
		Host.Frame(4);
		sequencer.Update();
		Assert.True(sequencer.IsStopped());
		Assert.Equal(1.0, sequencer.NormalizedTime);

		sequencer.Play();
		// Stop returns the tick to 0, and Pause fails while stopped.
		Assert.True(sequencer.Stop());
		Assert.Equal(0, sequencer.Tick);
		Assert.False(sequencer.Pause());
		sequencer.Close();
		context.Close();
	}

	[Fact]
	public void SequencerSeeksAndReportsPositionInMeasureBeatAndTempo()
	{
		var sequencer = new SeqSequencer();
		sequencer.Open(Opened(), 0, 4);
		sequencer.Sec = 1f;
		Assert.Equal(960, sequencer.Tick);
		Assert.Equal(0, sequencer.TempoId);
		Assert.Equal(0.5f, sequencer.Measure);

		// 3.5 s is 2 s in the first tempo plus 1.5 beats at 60 bpm, which is 720 ticks, so 1920 +
		// 720 = 2640. That is 4 + 1.5 = 5.5 beats, one full measure plus 720/1440 = 0.5, and 240
		// ticks into the current beat.
		sequencer.Ms = 3500;
		Assert.Equal(2640, sequencer.Tick);
		Assert.Equal(1, sequencer.TempoId);
		Assert.Equal(1.5f, sequencer.Measure);
		Assert.Equal(5.5f, sequencer.Beat);
		Assert.Equal(240, sequencer.TickInBeat);
		Assert.Equal(0.5f, sequencer.Beat01);
		Assert.Equal(1.5f, sequencer.BeatInMeasure);
		Assert.Equal(720, sequencer.TickInMeasure);
		Assert.Equal(0.5f, sequencer.Measure01);
		Assert.Equal(0.5f, sequencer.MeasureInTempo);
		Assert.Equal(1.5f, sequencer.BeatInTempo);
		Assert.Equal(720, sequencer.TickInTempo);

		// A fractional tick is truncated to the integer Tick.
		sequencer.TickReal = 100.7;
		Assert.Equal(100, sequencer.Tick);
		sequencer.Context.Close();
	}

	[Fact]
	public void ViewEventCollectsEventsOverlappingRange()
	{
		Host.Reset();
		var sequencer = new SeqSequencer();
		sequencer.Open(Opened(), 0, 4);
		// The range 900 to 1000 overlaps only event 1, which starts at 960; 0 to 2881 also takes
		// in the zero-length event at 2880, and a last argument of 1 narrows the result to events
		// 0 and 2.
		Assert.True(sequencer.ViewEvent(900, 100, false, -1));
		Assert.Equal(new[] { 1 }, sequencer.ViewEventList.ToArray());
		Assert.True(sequencer.ViewEvent(0, 2881, false, -1));
		Assert.Equal(new[] { 0, 1, 2 }, sequencer.ViewEventList.ToArray());
		Assert.True(sequencer.ViewEvent(0, 2881, false, 1));
		Assert.Equal(new[] { 0, 2 }, sequencer.ViewEventList.ToArray());
		// 500 to 900 falls between event 0, which ends at 480, and event 1, which starts at 960.
		Assert.False(sequencer.ViewEvent(500, 400, false, -1));

		sequencer.Play();
		sequencer.Pause();
		// Once paused, a view with the third argument false returns false with an empty list,
		// while true still works, on a linked sequencer as well.
		Assert.False(sequencer.ViewEvent(900, 100, false, -1));
		Assert.Empty(sequencer.ViewEventList.ToArray());
		Assert.True(sequencer.ViewEvent(900, 100, true, -1));
		var linked = SeqSequencer.Link(sequencer.SeqId);
		Assert.True(linked.ViewEvent(900, 100, true, -1));
		Assert.Equal(new[] { 1 }, linked.ViewEventList.ToArray());
		Assert.True(linked.Stop());
		sequencer.Context.Close();
	}
}
