// Stand-in for the ad plug-in's bridge: it records what the game asked it to show and reaches no ad
// service.
public class BridgeHelper
{
	public static string asked = "";

	public static void setAdVisibility (bool banner, bool large) {
		asked = banner + ", " + large;
	}
}
