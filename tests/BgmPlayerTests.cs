/*
 * Runs BgmPlayer against silent WAV files written to a fresh temp folder. Each test builds the
 * player from that folder in the constructor and destroys it in Dispose. In between it plays,
 * pauses and stops tracks while Host.Frame advances time and BgmPlayer.Update removes tracks that
 * have run out.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BgmPlayerTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "bgm" + Guid.NewGuid().ToString("N"));

	public BgmPlayerTests()
	{
		// Destroy runs before Create because a second Create throws. Frames of 0.25 s make a.wav
		// last four frames and c.wav six.
		Host.Reset();
		Host.FrameStep = 0.25f;
		BgmPlayer.Destroy();
		Directory.CreateDirectory(dir);
		foreach (var name in new[] { "a.wav", "b.wav" })
		{
			Wav(name, 1000, 1);	// 1 s of 8-bit mono at 1 kHz
		}
		Wav("c.wav", 1500, 2);	// 1.5 s of 16-bit mono at 1 kHz
		BgmPlayer.Create(dir);
	}

	public void Dispose()
	{
		BgmPlayer.Destroy();
		Directory.Delete(dir, true);
	}

	/// <summary>
	/// Writes a 44-byte PCM header (16-byte fmt chunk, format 1, one channel, 1000 Hz) and then
	/// silent data. For example, c.wav has 1500 × 2 = 3000 bytes at 2000 bytes per second, so it
	/// lasts 1.5 s.
	/// </summary>
	void Wav(string name, int samples, short bytesPerSample)
	{
		int size = samples * bytesPerSample;
		using (var w = new BinaryWriter(File.Create(Path.Combine(dir, name))))
		{
			w.Write("RIFF".ToCharArray()); w.Write(36 + size); w.Write("WAVEfmt ".ToCharArray());
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(1000); w.Write(1000 * bytesPerSample); w.Write(bytesPerSample); w.Write((short)(8 * bytesPerSample));
			w.Write("data".ToCharArray()); w.Write(size); w.Write(new byte[size]);
		}
	}

	[Fact]
	public void PlaysStreamingAndPcm_PlaySingleStopsTheOthers()
	{
		Assert.NotNull(BgmPlayer.Play("a.wav"));
		Assert.NotNull(BgmPlayer.Play("b.wav", isStreaming: false));
		Host.Frame(8);
		BgmPlayer.Update();
		Assert.Equal(2, BgmPlayer.Count);
		Assert.Equal(MiniAudioCS.PLAYTYPE.PCMFull, BgmPlayer.GetAt(1).PlayType);

		var c = BgmPlayer.PlaySingle("c.wav");
		Assert.Equal(1, BgmPlayer.Count);
		Assert.Same(c, BgmPlayer.GetAt(0));
		Assert.False(BgmPlayer.IsPlaying("a.wav"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void PreloadThenPlay_KeepsPlayingAfterUpdate(bool streaming)
	{
		Assert.True(BgmPlayer.Preload("a.wav", streaming));
		var audio = BgmPlayer.Play("a.wav", true, 1, streaming);
		Assert.Same(BgmPlayer.GetAt(0), audio);
		Host.Frame(8);
		BgmPlayer.Update();
		Assert.True(BgmPlayer.IsPlaying("a.wav"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void NonLoopingTrackLeavesAtItsEnd_PauseHoldsIt(bool streaming)
	{
		BgmPlayer.Play("a.wav", false, 1, streaming);
		BgmPlayer.Play("b.wav", true, 1, streaming);
		BgmPlayer.Play("c.wav", false, 1, streaming);
		// a.wav plays two frames (0.5 s) and holds through eight paused frames. After resuming it
		// is still playing at 0.75 s and gone at 1.25 s. c.wav ends one frame later at 1.5 s, and
		// looping b.wav stays.
		Host.Frame(2);
		BgmPlayer.PauseAll();
		Host.Frame(8);
		BgmPlayer.Update();
		Assert.True(BgmPlayer.IsPlaying("a.wav"));
		BgmPlayer.ResumeAll();
		Host.Frame(1);
		BgmPlayer.Update();
		Assert.True(BgmPlayer.IsPlaying("a.wav"));
		Host.Frame(2);
		BgmPlayer.Update();
		Assert.False(BgmPlayer.IsPlaying("a.wav"));
		Assert.True(BgmPlayer.IsPlaying("b.wav"));
		Assert.True(BgmPlayer.IsPlaying("c.wav"));
		Host.Frame(1);
		BgmPlayer.Update();
		Assert.False(BgmPlayer.IsPlaying("c.wav"));
	}

	[Fact]
	public void StopAndStopAll()
	{
		BgmPlayer.Play("a.wav");
		BgmPlayer.Play("b.wav", isStreaming: false);
		BgmPlayer.Play("c.wav");
		Assert.True(BgmPlayer.Stop("b.wav"));
		// Stopping a track that is no longer playing returns false.
		Assert.False(BgmPlayer.Stop("b.wav"));
		Assert.Equal(2, BgmPlayer.Count);
		BgmPlayer.StopAll();
		Assert.Equal(0, BgmPlayer.Count);
	}

	[Fact]
	public void MissingOrUnreadableFile_PlaysNothing()
	{
		File.WriteAllText(Path.Combine(dir, "text.wav"), "not a wave");
		Assert.Null(BgmPlayer.Play("none.wav"));
		// A file that exists but is not a valid wave also yields null, just as a missing one does.
		Assert.Null(BgmPlayer.Play("text.wav", isStreaming: false));
		Assert.False(BgmPlayer.Preload("none.wav"));
		Assert.Equal(0, BgmPlayer.Count);
	}

	[Fact]
	public void CreateTwiceThrows()
	{
		Assert.Throws<Exception>(() => BgmPlayer.Create(dir));
	}
}
