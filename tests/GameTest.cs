// Base of the tests: the game server stand-in in process, the example's scenes, and a clean world
// (engine objects, prefs, server players) before and after each test.
using System;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected static readonly Gateway.Server Server = StartServer();

	static Gateway.Server StartServer()
	{
		Gateway.Server server = new Gateway.Server();
		server.Start();
		Scenes.Register();
		return server;
	}

	protected GameTest()
	{
		Clean();
	}

	public void Dispose()
	{
		Clean();
	}

	static void Clean()
	{
		EngineHost.Reset();
		Messenger.Cleanup();
		PlayerPrefs.DeleteAll();
		MyPlayerPrefs.KeyList.Clear();
		Server.Reset();
	}

	// The player as the server keeps it.
	protected static Gateway.Player Me
	{
		get { return Server.GetPlayer(UniqueId.GetUniqueId()); }
	}

	// Loads a scene and lets its first server calls be answered.
	protected static void Load(string scene, float seconds = 2f)
	{
		EngineHost.LoadScene(scene);
		Program.Settle(seconds);
	}

	// One example command (click, type, back, wait); fails the test on an error such as a missing button.
	protected static void Run(string command)
	{
		string error = Program.Run(command);
		if (error != null) throw new InvalidOperationException(error);
	}

	protected static GameObject At(string path)
	{
		return Program.FindPath(path);
	}

	protected static string TextAt(string path)
	{
		return At(path).GetComponent<Text>().text;
	}

	protected static string Screen()
	{
		return Program.Screen();
	}
}
