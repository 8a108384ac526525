using System;
using System.Collections.Generic;
using System.IO;

// Host example: plays the Unity engine's part for the game.
//   dotnet run --project example -- --frames N --input FILE
// FILE lines: "FRAME tap X Y", "FRAME key NAME", "FRAME pause", "FRAME resume" (# starts a comment).
public static class Program
{
	public static int Main(string[] args)
	{
		int frames = 600;
		string input = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
			else if (args[i] == "--input") input = args[i + 1];
		}
		Dictionary<int, List<string[]>> events = new Dictionary<int, List<string[]>>();
		if (input != null)
		{
			foreach (string raw in File.ReadAllLines(input))
			{
				string line = raw.Split('#')[0].Trim();
				if (line.Length == 0) continue;
				string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				int f = int.Parse(w[0]);
				if (!events.ContainsKey(f)) events[f] = new List<string[]>();
				events[f].Add(w);
			}
		}
		Host host = new Host(Console.Out);
		for (int f = 1; f <= frames && !host.quit; f++)
		{
			if (events.TryGetValue(f, out List<string[]> list))
			{
				foreach (string[] w in list)
				{
					switch (w[1])
					{
						case "tap": host.tap(int.Parse(w[2]), int.Parse(w[3])); break;
						case "key": host.key(w[2]); break;
						case "pause": host.pause(); break;
						case "resume": host.resume(); break;
					}
				}
			}
			host.frame();
		}
		return 0;
	}
}
