/// <summary>
/// Gun states: Stand idle, Shot firing repeatedly, Reload returning to Stand.
/// </summary>
public enum GunState {
	Stand,
	Shot,
	Reload
}
