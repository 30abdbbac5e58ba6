// The start: the host's part. It sets the engine stand-in up, builds a small scene from the project's
// scripts, runs frames with a drag on the list and the console key, and prints what is on screen.
using System;
using System.IO;
using System.Text;
using SEQ;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Makes a named object; with a non-null parent it is placed under that parent's transform,
	/// otherwise it stays at the top of the scene.
	/// </summary>
	static GameObject Add(string name, GameObject parent)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// Writes a mono, 8-bit PCM WAV at 1000 samples per second whose samples are all zero. The RIFF
	/// size is 36 + samples: 4 bytes of "WAVE", 24 of the fmt chunk and 8 of the data chunk's
	/// header. The byte rate is 1000, so 3000 samples last 3 seconds.
	/// </summary>
	static void WriteWav(string path, int samples)
	{
		using (var w = new BinaryWriter(File.Create(path)))
		{
			w.Write("RIFF".ToCharArray()); w.Write(36 + samples); w.Write("WAVEfmt ".ToCharArray());
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(1000); w.Write(1000); w.Write((short)1); w.Write((short)8);
			w.Write("data".ToCharArray()); w.Write(samples); w.Write(new byte[samples]);
		}
	}

	public static void Main()
	{
		// A temporary folder for this process; Main deletes it with all its files at the end.
		string dir = Path.Combine(Path.GetTempPath(), "example-" + Environment.ProcessId);
		Directory.CreateDirectory(dir);
		// Points the engine's save folder into the temporary folder, so whatever is saved there is
		// removed with it.
		Application.persistentDataPath = Path.Combine(dir, "documents");

		// CoroutineTaskManager is the object that WWWFile hands its load coroutines to.
		Add("tasks", null).AddComponent<CoroutineTaskManager>();
		Add("console", null).AddComponent<DebugConsole>();

		// The UI: a camera, a root scaled to the screen, a panel with a label and a number, a list on its own panel.
		var camera = Add("camera", null);
		// At z -10 the camera sits in front of the UI, which lies at z 0.
		camera.transform.localPosition = new Vector3(0, 0, -10);
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		var root = Add("root", null);
		root.AddComponent<UIRoot>();
		var panel = Add("panel", root);
		panel.AddComponent<UIPanel>();

		var label = Add("label", panel).AddComponent<UILabel>();
		label.trueTypeFont = new Font("dynamic");
		label.material = new Material(Shader.Find("Unlit/Text"));
		label.fontSize = 10;
		label.lineWidth = 80;
		label.text = "Hello from the example scene";

		var numberGo = Add("number", panel);
		numberGo.transform.localPosition = new Vector3(0, 100, 0);
		// Four digit sprites, children 0 to 3, at x 30, 20, 10 and 0, so child 0 is rightmost.
		for (int i = 0; i < 4; ++i)
		{
			var digit = Add(i.ToString(), numberGo);
			digit.AddComponent<UISprite>();
			digit.transform.localPosition = new Vector3(10 * (3 - i), 0, 0);
		}
		var number = numberGo.AddComponent<UINumber>();
		number.Commas = new UICache[0];
		number.Signs = new UICache[0];
		number.NumberSpriteNamePrefix = "digit_";
		number.InitValue = 1234;

		var listGo = Add("list", root);
		listGo.AddComponent<UIPanel>();
		var listBase = Add("base", listGo);
		// Five item objects under the list's base, while the list is told to hold 20 items.
		var items = new GameObject[5];
		for (int i = 0; i < items.Length; ++i)
		{
			items[i] = Add(i.ToString(), listBase);
			items[i].AddComponent<UIDraggableCircularPanelContents>();
		}
		var list = listGo.AddComponent<UIDraggableCircularPanel>();
		list.BasePositionTransfrom = listBase.transform;
		list.ViewSize = 300;
		list.ItemSize = 100;
		list.testItemCount = 20;
		// Scales one local unit to one pixel: the screen's height in pixels spans 2 world units.
		// For example, a height of 640 gives 2/640 = 0.003125 per pixel.
		root.transform.localScale = new Vector3(2f / Screen.height, 2f / Screen.height, 1);

		// Background music and a sequence, from small files written here.
		string bgm = Path.Combine(dir, "bgm");
		Directory.CreateDirectory(bgm);
		// 3000 samples at 1000 bytes a second make a 3-second track.
		WriteWav(Path.Combine(bgm, "theme.wav"), 3000);
		BgmPlayer.Create(bgm);
		BgmPlayer.Play("theme.wav", false);
		string seqFile = Path.Combine(dir, "song.seq");
		File.WriteAllText(seqFile, "seq 480\ntempo 0 120 4\nobject 1\nchannel 1\nevent 0 480 1\nevent 960 480 2\nevent 1920 480 3\n");
		var context = new SeqContext();
		context.Open(seqFile);
		var sequencer = new SeqSequencer();
		sequencer.Open(context, 0, 16);
		sequencer.Play();

		// Frames 10 to 13 press item 1, drag it 100 and then 80 pixels left, and release it.
		for (int frame = 1; frame <= 120; ++frame)
		{
			if (frame == 10) UICamera.Press(items[1], new Vector2(480, 320));
			if (frame == 11) UICamera.Drag(new Vector2(380, 320));
			if (frame == 12) UICamera.Drag(new Vector2(300, 320));
			if (frame == 13) UICamera.Release(new Vector2(300, 320));
			if (frame == 20) Host.PressKey(KeyCode.BackQuote);
			if (frame == 25) Debug.Log("a message from the example");
			if (frame == 40) number.Value = 56;
			Host.Frame();
			BgmPlayer.Update();
			sequencer.Update();
			// Prints at frame 12, mid-drag before the release, and at frames 30, 60, 90 and 120.
			if (frame % 30 == 0 || frame == 12) Print(frame, label, number, list, items, sequencer);
		}

		// These are closed before Directory.Delete removes the folder that holds the wav and seq
		// files they were opened from.
		sequencer.Close();
		context.Close();
		BgmPlayer.Destroy();
		Directory.Delete(dir, true);
	}

	static void Print(int frame, UILabel label, UINumber number, UIDraggableCircularPanel list, GameObject[] items, SeqSequencer sequencer)
	{
		var digits = new StringBuilder();
		// GetComponentsInChildren(false) skips inactive objects, so hidden digits do not appear in
		// the list.
		foreach (var sprite in number.GetComponentsInChildren<UISprite>(false)) digits.Append(sprite.spriteName).Append(' ');
		var places = new StringBuilder();
		// An inactive item is shown as "(off)"; an active one shows its local x.
		foreach (var item in items) places.Append(item.name).Append(item.activeSelf ? " at x " + item.transform.localPosition.x : " (off)").Append("; ");
		Console.WriteLine("---- frame " + frame + " (" + Time.time.ToString("F2") + " s) ----");
		// An empty ScreenText counts as a hidden console; line breaks become " | " so the text
		// stays on one printed line.
		Console.WriteLine("console: " + (Host.ScreenText.Length == 0 ? "(hidden)" : Host.ScreenText.Replace("\n", " | ")));
		Console.WriteLine("label: " + label.processedText.Replace("\n", " / "));
		Console.WriteLine("number digits: " + digits);
		Console.WriteLine("list first index: " + list.CurrentFirstIndex + ", items: " + places);
		Console.WriteLine("bgm: " + (BgmPlayer.IsPlaying("theme.wav") ? "theme.wav playing" : "nothing playing") + ", tracks " + BgmPlayer.Count);
		// Shows "playing" first, then "paused", and otherwise "stopped".
		Console.WriteLine("sequencer: " + (sequencer.IsPlaying() ? "playing" : sequencer.IsPaused() ? "paused" : "stopped") + " at tick " + sequencer.Tick + ", measure " + sequencer.Measure.ToString("F2"));
	}
}
