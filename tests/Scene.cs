using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Loads the example's levels against the stand-in server, started once on a free 127.0.0.1 port; the ad
// host is reached through the proxy setting pointed at that server.
static class Scene {
	public static readonly string url = "http://127.0.0.1:" + FreePort() + "/";
	static readonly List<string> received = new List<string>();

	static Scene () {
		string dll = AppContext.BaseDirectory.Replace("/tests/bin/", "/stubs/SyranexServer/bin/") + "SyranexServer.dll";
		Process server = Process.Start(new ProcessStartInfo("dotnet", dll + " --urls " + url) { RedirectStandardOutput = true });
		List<string> lines = received;
		server.OutputDataReceived += (sender, e) => { lock (lines) lines.Add(e.Data); };
		server.BeginOutputReadLine();
		AppDomain.CurrentDomain.ProcessExit += (sender, e) => server.Kill();
		Proxy(url);
		Levels.server = url;
		Levels.Register();
		if (!Received("Now listening")) throw new Exception("the stand-in server did not start");
	}

	public static int FreePort () {
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public static void Proxy (string address) {
		HttpClient.DefaultProxy = new WebProxy(address, true);
	}

	// A fresh start of the game at that level; the ad manager's initialized flag is the game's own static, so it is reset too.
	public static void Load (int level) {
		Player.Clear();
		VRadsManager.initialized = false;
		lock (received) received.Clear();
		Application.LoadLevel(level);
	}

	// Whether the server printed a line holding all these texts (it prints before it answers).
	public static bool Received (params string[] texts) {
		for (int i = 0; i < 100; i++, Thread.Sleep(50))
			lock (received) if (received.Exists(l => l != null && Array.TrueForAll(texts, l.Contains))) return true;
		return false;
	}

	// What the game prints, to standard output and error, while it runs.
	public static string Output (Action run) {
		TextWriter stdout = Console.Out, stderr = Console.Error;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		Console.SetError(output);
		try {
			run();
		} finally {
			Console.SetOut(stdout);
			Console.SetError(stderr);
		}
		return output.ToString();
	}

	public static T Get<T> (string name) {
		return GameObject.Find(name).GetComponent<T>();
	}
}
