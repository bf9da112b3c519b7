// What the shop sold for this game, and what one health pack heals.
public class ItemInfo {
	public static int Hp = 30;
	public static int Armor, Hp_Counter, Bomb_Counter, Bullet, Damage;

	public static void Reset () {
		Armor = 0;
		Hp_Counter = 0;
		Bomb_Counter = 0;
		Bullet = 0;
		Damage = 0;
	}
}
