/// <summary>
/// Game result statics that Program.Show prints: kills and win or loss.
/// </summary>
public class FinishScreen {
	public static int kill;
	public static bool isWin;
}
