using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugConsole : MonoBehaviour
{
	private struct Log
	{
		public string message;
		public string stackTrace;
		public LogType type;
	}

	private static readonly Dictionary<LogType, Color> logTypeColors = new Dictionary<LogType, Color>
	{
		{ LogType.Assert,		Color.white },
		{ LogType.Error,		Color.red },
		{ LogType.Exception,	Color.red },
		{ LogType.Log,			Color.white },
		{ LogType.Warning,		Color.yellow }
	};

	private const int margin = 20;

	private List<Log> logs = new List<Log>();
	private Vector2 scrollPosition;
	public bool show;
	private bool collapse;

	public bool useToggleKey = true;
	public KeyCode toggleKey = KeyCode.BackQuote;

	private Rect windowRect = new Rect(margin, margin, Screen.width - (margin * 2), Screen.height - (margin * 2));
	private Rect titleBarRect = new Rect(0, 0, 10000, 20);
	private GUIContent clearLabel = new GUIContent("Clear", "Clear the contents of the console.");
	private GUIContent ExitLabel = new GUIContent("Exit", "Exit console.");
	private GUIContent collapseLabel = new GUIContent("Collapse", "Hide repeated messages.");

	void OnEnable()
	{
		Application.logMessageReceived += HandleLog;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= HandleLog;
	}

	void Update()
	{
		// Toggle the debug console when the toggle key is pressed on keyboard.
		if (useToggleKey && Input.GetKeyDown(toggleKey))
		{
			show = !show;
		}
	}

	void OnGUI()
	{
		if (!show)
		{
			return;
		}

		windowRect = GUILayout.Window(123456, windowRect, ConsoleWindow, "Console");
	}

	/// <summary>
	/// A window that displays the recorded logs.
	/// </summary>
	/// <param name="windowID">Window ID.</param>
	private void ConsoleWindow(int windowID)
	{
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);

		// Loop through the logs...
		for (int i = 0; i < logs.Count; i++)
		{
			Log log = logs[i];

			// If 'Collapse' is enabled and there are duplicate messages, don't display them.
			if (collapse)
			{
				bool sameAsPreviousMessage = i > 0 && log.message == logs[i - 1].message;
				if (sameAsPreviousMessage)
				{
					continue;
				}
			}

			GUI.contentColor = logTypeColors[log.type];
			GUILayout.TextArea(log.message);
		}

		GUILayout.EndScrollView();

		GUI.contentColor = Color.white;

		GUILayout.BeginHorizontal();

		// Clear button
		if (GUILayout.Button(clearLabel))
		{
			logs.Clear();
		}

		// Exit button. Set 'show' to false.
		if (GUILayout.Button(ExitLabel))
		{
			show = false;
		}

		// 'Collapse' toggle
		collapse = GUILayout.Toggle(collapse, collapseLabel, GUILayout.ExpandWidth(false));
		GUILayout.EndHorizontal();

		GUI.DragWindow(titleBarRect);
	}

	/// <summary>
	/// Records a log from the log callback.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="stackTrace">Trace of where the message came from.</param>
	/// <param name="type">Type of message (error, exception, warning, assert).</param>
	private void HandleLog(string message, string stackTrace, LogType type)
	{
		if (15000 < message.Length)
		{
			message = message.Substring(0, 15000);
		}
		logs.Add(new Log
		{
			message = message,
			stackTrace = stackTrace,
			type = type
		});
	}
}
