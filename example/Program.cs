// The start: runs the game as Android on the engine stand-in, reading the host's commands from
// standard input, one a line (see README.md). Usage: dotnet run --project example -- [SAVE_DIR]
using System;
using System.IO;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		Host.Start(Path.GetFullPath(args.Length > 0 ? args[0] : "save"));
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null) Host.Run(line);
		EngineHost.Quit();
	}
}
