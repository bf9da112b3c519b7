/*
 * Spawns enemies from the template and relays their death, attack and bomb events to every
 * listener. Start picks the kinds from the current level's tier, and InitWaves sets the cap; until
 * InitWaves runs, Update spawns nothing. Each 3 seconds one enemy of a random kind joins if fewer
 * than the cap are alive.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyLayer : MonoBehaviour {
	public interface IEnemyLayerListener {
		void EnemyLayer_EnemyDead (Enemy enemy);
		void EnemyLayer_EnemyAttack (Enemy enemy);
		void EnemyLayer_EnemyThrowBomb (Enemy enemy);
	}

	const float WaveRate = 3.0f, WorldEdge = 9.0f;
	const int LastKind = 10;
	public GameObject enemyPrefabs;
	List<Enemy> enemies = new List<Enemy> ();
	List<IEnemyLayerListener> listeners = new List<IEnemyLayerListener> ();
	int kinds, enemyMax;
	float waveTime;

	public void addEnemyLayerListener (IEnemyLayerListener listener) {
		listeners.Add (listener);
	}

	void Start () {
		// Levels 1 to 5 give tier 1 and 6 to 10 give tier 2: level 7 gives 6 / 5 + 1 = 2.
		initEnemyArray ((Map.LevelCurrent - 1) / 5 + 1);
	}

	// Kinds 0 to 2 x tier - 1 may come.
	public void initEnemyArray (int tier) {
		// Tier 1 gives 2 kinds (0 and 1); tier 6 gives 11, and higher tiers stay capped at 11,
		// kinds 0 to 10.
		kinds = Mathf.Min (2 * tier - 1, LastKind) + 1;
	}

	public void InitWaves (int level) {
		// Level 7 allows 2 + 1 = 3 enemies at once. waveTime 0 makes the first spawn come on the
		// next Update.
		enemyMax = 2 + level / 5;
		waveTime = 0;
	}

	public void HitEnemies (int damage) {
		// Iterates over a copy because a fatal Hit calls EnemyDead, which removes that enemy from
		// the list.
		foreach (Enemy enemy in enemies.ToArray ()) {
			enemy.Hit (damage);
		}
	}

	void Update () {
		if (enemyMax == 0) {
			return;
		}
		waveTime -= Time.deltaTime;
		if (waveTime <= 0) {
			waveTime = WaveRate;
			if (enemies.Count < enemyMax) {
				CreateEnemy (Random.Range (0, kinds));
			}
		}
	}

	void CreateEnemy (int kind) {
		Enemy enemy = (Instantiate (enemyPrefabs) as GameObject).GetComponent<Enemy> ();
		enemy.transform.parent = transform;
		enemy.transform.position = new Vector3 (Random.Range (-WorldEdge, WorldEdge), 0, 0);
		enemy.enemyId = kind;
		enemy.totalHp = 100 + 40 * kind;
		enemy.Hp = enemy.totalHp;
		enemy.Damage = 5 + kind;
		enemy.layer = this;
		enemies.Add (enemy);
	}

	public void EnemyDead (Enemy enemy) {
		enemies.Remove (enemy);
		Tell (listener => listener.EnemyLayer_EnemyDead (enemy));
	}

	public void EnemyAttack (Enemy enemy) {
		Tell (listener => listener.EnemyLayer_EnemyAttack (enemy));
	}

	public void EnemyThrowBomb (Enemy enemy) {
		Tell (listener => listener.EnemyLayer_EnemyThrowBomb (enemy));
	}

	void Tell (System.Action<IEnemyLayerListener> message) {
		foreach (IEnemyLayerListener listener in listeners.ToArray ()) {
			message (listener);
		}
	}
}
