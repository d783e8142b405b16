using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the Player as `dotnet run --project stubs/Player` would, each on a save folder of its own.
static class Play
{
	// A new folder, or the given one (the same folder again is a restart of the game).
	public static Player Start(string dir = null)
	{
		// A fresh temp folder keeps one test's saves and settings out of another's.
		dir ??= Directory.CreateTempSubdirectory("toho").FullName;
		// The variable is process-wide. That is why the assembly turns test parallelization off:
		// two tests at once would share one save folder.
		Environment.SetEnvironmentVariable("TOHO_PERSISTENT_DATA_PATH", dir);
		return new Player();
	}

	// Past the logo, the warning and the opening movie, on the title menu.
	public static Player Title(string dir = null)
	{
		Player p = Start(dir);
		// 300 frames carry a new start through the logo, the warning and the movie to the title
		// menu.
		p.Run("wait 300");
		return p;
	}
}
