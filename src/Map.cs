/// <summary>
/// The current level number, starting at 1, which EnemyLayer reads for enemy kinds.
/// </summary>
public class Map {
	public static int LevelCurrent = 1;
}
