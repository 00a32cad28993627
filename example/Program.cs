// The start: builds the scene, then reads the typed commands from standard input, one a line, and
// prints what the game shows. Progress is kept in the prefs file (the first argument, else prefs.txt).
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		PlayerPrefs.UseFile(args.Length > 0 ? args[0] : "prefs.txt");
		Scene.Start(args.Length > 1 ? int.Parse(args[1]) : Environment.TickCount);
		Console.WriteLine(Commands.help);
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			Commands.Run(line);
		}
	}
}
