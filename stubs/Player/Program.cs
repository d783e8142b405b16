// The start: runs the Player on standard input (one command a line) and output, until the input ends or the game quits.
using System;

public static class Program {
	public static void Main() {
		Player player = new Player();
		Console.Write(player.Execute(""));
		for (string line; !player.Quit && (line = Console.ReadLine()) != null; ) Console.Write(player.Execute(line));
	}
}
