public class Attr {
	// 1: levels, 2: endless.
	public static int mode = 1;
}
