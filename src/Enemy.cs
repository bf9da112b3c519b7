/*
 * Holds an enemy's stats, which EnemyLayer fills, and reports back to that layer. The Hit that
 * takes Hp to zero or below reports the death once. From then on Hit and Update do nothing, and
 * the object goes 0.5 seconds later.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {
	const float WalkTime = 2.0f, AttackRate = 2.0f, DeadTime = 0.5f;
	public int enemyId;
	public float totalHp, Hp;
	public int Damage;
	public BoxCollider2D head;
	public EnemyLayer layer;
	float attackTime = WalkTime;

	public void Hit (float damage) {
		if (Hp <= 0) {
			return;
		}
		Hp -= damage;
		if (Hp <= 0) {
			layer.EnemyDead (this);
			Destroy (gameObject, DeadTime);
		}
	}

	// It walks in, then attacks every AttackRate seconds: kinds 3 and 7 throw a bomb.
	void Update () {
		if (Hp <= 0) {
			return;
		}
		attackTime -= Time.deltaTime;
		if (attackTime <= 0) {
			attackTime += AttackRate;
			if (enemyId == 3 || enemyId == 7) {
				layer.EnemyThrowBomb (this);
			} else {
				layer.EnemyAttack (this);
			}
		}
	}
}
