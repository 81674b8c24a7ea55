// The Player: does the engine's part for the game. It registers a builder for each scene the game
// loads, loads the first scene, runs frames until Application.Quit or the frame count given, then
// quits as the engine does. Input comes from the command line, each at a frame:
//   --frames N                 frames to run (default 300)
//   FRAME:click:PATH           NGUI's OnClick on the object at PATH (GameObject.Find); as NGUI's
//                              raycast, it misses an object whose collider is off or that is under the open popup
//   FRAME:send:PATH:MESSAGE    another NGUI message (OnPress, OnSubmit...) sent to the object
//   FRAME:key:KEYCODE          a key pressed for one frame (Escape, Space...)
//   FRAME:touch:X,Y            a tap at a screen point (touch and mouse)
//   FRAME:drag:X1,Y1:X2,Y2     a drag from one point to another over ten frames
//   FRAME:hold:X,Y:FRAMES      a press held for a number of frames, then released
//   FRAME:gui:TEXT             the OnGUI button with that text is pressed
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = 300;
		var inputs = new SortedDictionary<int, List<string[]>>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--frames") { frames = int.Parse(args[++i]); continue; }
			string[] parts = args[i].Split(':');
			int at = int.Parse(parts[0]);
			if (!inputs.ContainsKey(at)) inputs[at] = new List<string[]>();
			inputs[at].Add(parts);
		}

		Scenes.Register();
		EngineHost.LoadScene(Scenes.First);
		var pending = new List<KeyValuePair<int, Action>>();
		for (int frame = 0; frame < frames && !EngineHost.QuitRequested; frame++)
		{
			List<string[]> now;
			if (inputs.TryGetValue(frame, out now))
				foreach (string[] input in now)
					Deliver(input, frame, pending);
			foreach (KeyValuePair<int, Action> p in pending.FindAll(p => p.Key == frame))
				p.Value();
			EngineHost.Step();
		}
		EngineHost.Quit();
		Console.WriteLine("[Player] quit after frame " + Time.frameCount);
		return 0;
	}

	static void Deliver(string[] input, int frame, List<KeyValuePair<int, Action>> pending)
	{
		Console.WriteLine("[Player] frame " + frame + ": " + string.Join(":", input, 1, input.Length - 1));
		switch (input[1])
		{
			case "click":
			case "send":
				GameObject target = GameObject.Find(input[2]);
				if (target == null) { Console.WriteLine("[Player] no object at " + input[2]); return; }
				string miss = input[1] == "click" ? Missed(target) : null;
				if (miss != null) { Console.WriteLine("[Player] click skipped, " + miss + ": " + input[2]); return; }
				UICamera.Notify(target, input[1] == "click" ? "OnClick" : input[3], null);
				break;
			case "key":
				EngineHost.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), input[2]));
				break;
			case "touch":
				Touch(Point(input[2]), TouchPhase.Began);
				pending.Add(new KeyValuePair<int, Action>(frame + 1, () => Touch(Point(input[2]), TouchPhase.Ended)));
				break;
			case "hold":
				Touch(Point(input[2]), TouchPhase.Began);
				int length = int.Parse(input[3]);
				for (int i = 1; i < length; i++)
					pending.Add(new KeyValuePair<int, Action>(frame + i, () => Touch(Point(input[2]), TouchPhase.Stationary)));
				pending.Add(new KeyValuePair<int, Action>(frame + length, () => Touch(Point(input[2]), TouchPhase.Ended)));
				break;
			case "drag":
				Vector2 from = Point(input[2]), to = Point(input[3]);
				Touch(from, TouchPhase.Began);
				for (int i = 1; i <= 10; i++)
				{
					Vector2 at = Vector2.Lerp(from, to, i / 10f);
					TouchPhase phase = i == 10 ? TouchPhase.Ended : TouchPhase.Moved;
					pending.Add(new KeyValuePair<int, Action>(frame + i, () => Touch(at, phase)));
				}
				break;
			case "gui":
				EngineHost.PressGUIButton(input[2]);
				break;
		}
	}

	// Why NGUI's raycast would not hit the object: no enabled collider, or the click blocker of the
	// popup NotificationsManager shows in front of it.
	static string Missed(GameObject target)
	{
		Collider collider = target.GetComponent<Collider>();
		if (collider == null || !collider.enabled) return "collider off";
		var popup = (AbstractValbezoPopup)typeof(NotificationsManager).GetField("_CurrentPopup", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		if (NotificationsManager.DisplayingPopup && popup != null && popup.GetComponent<BoxCollider>() != null && !target.transform.IsChildOf(popup.transform))
			return "under " + popup.name;
		return null;
	}

	static void Touch(Vector2 at, TouchPhase phase)
	{
		EngineHost.SetTouches(new UnityEngine.Touch(0, at, phase));
		EngineHost.SetMousePosition(new Vector3(at.x, at.y, 0f));
		if (phase == TouchPhase.Began) EngineHost.SetMouseButton(0, true);
		if (phase == TouchPhase.Ended) EngineHost.SetMouseButton(0, false);
	}

	static Vector2 Point(string text)
	{
		string[] xy = text.Split(',');
		return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
	}
}
