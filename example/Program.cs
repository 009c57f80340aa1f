// The start: does Unity's part (scenes, frame loop, clicks) around the game's scripts, with the game
// server stand-in in process. Commands on standard input: click <path>, type <path> <text>, back,
// pause, resume, wait <seconds>, quit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Cloud.Analytics;
using UnityEngine.UI;

public static class Program
{
	public const float FrameTime = 1f / 30f;

	public static int Main(string[] args)
	{
		Gateway.Server server = new Gateway.Server();
		server.Start();
		Scenes.Register();
		EngineHost.LoadScene("Accueil");
		Settle(1f);
		Console.WriteLine(Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == string.Empty || line.StartsWith("#")) continue;
			if (line == "quit") break;
			Console.WriteLine("> " + line);
			string error = Run(line);
			if (error != null) Console.WriteLine(error);
			Console.WriteLine(Screen());
		}
		server.Stop();
		return 0;
	}

	// Runs one command, then frames until the server calls it started are answered.
	public static string Run(string line)
	{
		string[] parts = line.Split(new[] { ' ' }, 3);
		string error = null;
		float wait = 0.5f;
		switch (parts[0])
		{
			case "click":
				error = Click(line.Substring(6).Trim());
				break;
			case "type":
				error = Type(parts[1], parts.Length > 2 ? parts[2] : string.Empty);
				break;
			case "back":
				EngineHost.PressKey(KeyCode.Escape);
				break;
			case "pause":
			case "resume":
				EngineHost.Pause(parts[0] == "pause");
				break;
			case "wait":
				wait = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
				break;
			default:
				error = "unknown command: " + parts[0];
				break;
		}
		Settle(wait);
		return error;
	}

	// Frames for the given game time, each after the server has answered what the last one asked
	// (so a reply takes one frame on every run), then on until no server call is pending and what a
	// reply slid in is in place (10 s at most).
	public static void Settle(float seconds)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		for (float t = 0; t < seconds; t += FrameTime)
		{
			while (EngineHost.PendingRequests > 0 && DateTime.Now < end) Thread.Sleep(1);
			EngineHost.Frame(FrameTime);
		}
		int quiet = 0;
		while (quiet < 12 && DateTime.Now < end)
		{
			if (EngineHost.PendingRequests > 0)
			{
				quiet = 0;
				Thread.Sleep(5);
			}
			else quiet++;
			EngineHost.Frame(FrameTime);
		}
	}

	// A path of names; "name#2" is the second child of that name (copies of a prefab share one).
	public static GameObject FindPath(string path)
	{
		IEnumerable<Transform> level = EngineHost.Roots.Select(r => r.transform);
		Transform found = null;
		foreach (string part in path.Split('/'))
		{
			string[] nameAndIndex = part.Split('#');
			int index = nameAndIndex.Length > 1 ? int.Parse(nameAndIndex[1]) : 1;
			found = level.Where(t => t.name == nameAndIndex[0]).Skip(index - 1).FirstOrDefault();
			if (found == null) return null;
			level = found.Cast<Transform>();
		}
		return found.gameObject;
	}

	static string Click(string path)
	{
		GameObject go = FindPath(path);
		if (go == null)
		{
			if (!EngineHost.GuiLabels.Contains(path)) return "nothing at " + path;
			EngineHost.ClickGui(path);
			return null;
		}
		if (!go.activeInHierarchy || !Seen(go.transform)) return path + " is not on screen";
		Button b = go.GetComponent<Button>();
		if (b == null || !b.interactable) return path + " is not a button that can be clicked";
		b.onClick.Invoke();
		return null;
	}

	static string Type(string path, string text)
	{
		GameObject go = FindPath(path);
		InputField field = go == null ? null : go.GetComponent<InputField>();
		if (field == null) return path + " is not an input field";
		field.text = text;
		Text shown = go.transform.Find("Text").GetComponent<Text>();
		shown.text = text;
		return null;
	}

	static string PathOf(Transform t)
	{
		if (t.parent == null) return t.name;
		int index = t.parent.Cast<Transform>().TakeWhile(c => c != t).Count(c => c.name == t.name) + 1;
		return PathOf(t.parent) + "/" + t.name + (index > 1 ? "#" + index : string.Empty);
	}

	// A panel parked off screen by its TweenUIPosition is not seen.
	static bool Seen(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			TweenUIPosition tw = t.GetComponent<TweenUIPosition>();
			if (tw != null && t.localPosition != tw.To) return false;
		}
		return true;
	}

	static void Walk(Transform t, Action<Transform> visit)
	{
		if (!t.gameObject.activeSelf) return;
		visit(t);
		foreach (Transform child in t) Walk(child, visit);
	}

	// What is on screen: texts, sprite layers, sounds playing, URLs opened, GUI labels.
	public static string Screen()
	{
		List<string> lines = new List<string> { "--- " + EngineHost.CurrentScene + ", t=" + Time.time.ToString("0.0") + "s" };
		List<string> layers = new List<string>();
		List<string> sounds = new List<string>();
		foreach (GameObject root in EngineHost.Roots.ToList())
		{
			Walk(root.transform, t =>
			{
				Text text = t.GetComponent<Text>();
				if (text != null && text.text != string.Empty && Seen(t)) lines.Add(PathOf(t) + ": " + text.text.Replace("\n", " / "));
				Image image = t.GetComponent<Image>();
				if (image != null && image.sprite != null && Seen(t)) lines.Add(PathOf(t) + ": [" + (image.sprite.name != string.Empty ? image.sprite.name : image.sprite.texture.width + "x" + image.sprite.texture.height) + "]");
				if (t.name == "Fader" && image.color.a > 0) lines.Add("fade: " + Mathf.RoundToInt(image.color.a * 100) + "% black");
				SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();
				if (sprite != null && sprite.sprite != null) layers.Add(PathOf(t) + (t.localScale.x != 1f ? " x" + t.localScale.x : string.Empty));
				AudioSource audio = t.GetComponent<AudioSource>();
				if (audio != null && audio.isPlaying && audio.clip != null) sounds.Add(t.name + "(" + audio.clip.name + ")");
			});
		}
		if (layers.Count > 0) lines.Add("layers: " + string.Join(" ", layers));
		if (sounds.Count > 0) lines.Add("sounds: " + string.Join(" ", sounds) + (AudioListener.pause ? " (paused)" : string.Empty));
		foreach (KeyValuePair<int, Prime31.AndroidNotificationConfiguration> n in Prime31.EtceteraAndroid.Scheduled)
			lines.Add("notification #" + n.Key + " in " + n.Value.secondsFromNow + " s: " + n.Value.subtitle + (n.Value.isGroupSummary ? " (summary)" : string.Empty));
		foreach (string share in Prime31.EtceteraAndroid.Shared) lines.Add("share: " + share);
		Prime31.EtceteraAndroid.Shared.Clear();
		foreach (string screen in GoogleAnalyticsV4.Screens) lines.Add("analytics: screen " + screen);
		foreach (string analytics in UnityAnalytics.CustomEvents) lines.Add("analytics: " + analytics);
		foreach (string purchase in UnityAnalytics.Transactions) lines.Add("analytics: purchase " + purchase);
		GoogleAnalyticsV4.Screens.Clear();
		UnityAnalytics.CustomEvents.Clear();
		UnityAnalytics.Transactions.Clear();
		foreach (string label in EngineHost.GuiLabels) lines.Add("gui: " + label);
		return string.Join(Environment.NewLine, lines);
	}
}
