using System;

// Starts the game in scene00Base, then runs the commands read from standard input, one a line.
public static class Program
{
	public static void Main()
	{
		Host.Boot();
		string line;
		while (!Host.Quit && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0) continue;
			Console.WriteLine("> " + line);
			Console.Write(Host.Do(line));
		}
	}
}
