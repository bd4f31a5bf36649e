// The start: a console program that stands where Unity and the phone stand. It opens the start screen, then
// reads one command a line (from the keyboard or a piped file) and prints what the screen shows after each.
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		Player player = new Player();
		Console.Write(player.Start());
		Console.WriteLine(Player.HELP);
		string line;
		while (!player.Quit && (line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Console.Write(player.Do(line));
		}
		if (!player.Quit)
		{
			player.Do("quit");
		}
	}
}
