/// <summary>
/// Four int stats named as Gun's, set once in the constructor.
/// </summary>
public class GunInfo {
	public int Bullet, DamageMin, DamageMax, CostBullet;

	public GunInfo (int bullet, int damageMin, int damageMax, int costBullet) {
		Bullet = bullet;
		DamageMin = damageMin;
		DamageMax = damageMax;
		CostBullet = costBullet;
	}
}
