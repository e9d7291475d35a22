// Stand-in for the game server's world: column heights, the world generator's spawn settings and the
// world clock. Plain in-memory code.
using Eco.Shared.Math;

namespace Eco.World
{
	public static class World
	{
		/// <summary>The top of a column: every column is 80 blocks high.</summary>
		public static Vector3i MaxYPos(Vector2i column) => new Vector3i(column.x, 80, column.y);
	}
}

namespace Eco.WorldGenerator
{
	public class WorldGeneratorSettings
	{
		public Vector3i SpawnLocation { get; set; } = new Vector3i(0, 80, 0);
	}

	public class WorldGeneratorPlugin
	{
		public static WorldGeneratorSettings Settings { get; } = new WorldGeneratorSettings();
	}
}

namespace Eco.Simulation.Time
{
	public static class WorldTime
	{
		/// <summary>World time in seconds; set by the start and the tests.</summary>
		public static double Seconds { get; set; }
	}
}
