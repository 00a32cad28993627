using UnityEngine;

/// <summary>
/// Health and fighting: bitten, it turns on the player, chases and attacks at an interval when close;
/// at 0 health it dies and its body waits to be eaten.
/// </summary>
public class EnemyAggressiveScript : MonoBehaviour {

	public string			enemyName;

	// stats at level 1; UpdateStatsForLevel scales them with the player's level
	[SerializeField]
	int						baseHealth = 10;
	[SerializeField]
	int						baseAttack = 5;
	[SerializeField]
	int						baseExperience = 200;

	[SerializeField]
	float					chaseSpeed = 5f;
	[SerializeField]
	float					attackDistance = 3f;
	[SerializeField]
	float					attackInterval = 1f;
	[SerializeField]
	float					stunTime = 3f;

	Transform				myTransform;
	Rigidbody				myRigidbody;
	EnemyIdleBehavior		myIdleBehavior;
	HUDText					myDamageText;

	int						curLevel = 1;
	int						maxHealth;
	int						curHealth;
	int						attackPower;
	int						killExperience;

	bool					isAggressive;
	bool					isDead;
	bool					isStunned;
	bool					canAttack = true;

	void Awake(){
		myTransform = transform;
		myRigidbody = rigidbody;
		myIdleBehavior = GetComponent<EnemyIdleBehavior>();
	}

	// A pooled enemy comes back calm and at full health for the level it was last given.
	void OnEnable(){
		UpdateStatsForLevel(curLevel);
		ReturnToIdle();
		isStunned = false;
		canAttack = true;
	}

	public void UpdateStatsForLevel(int level){
		curLevel = level;
		// Health and attack grow a fifth per level, kill experience a half, as the player's do.
		maxHealth = Mathf.CeilToInt(baseHealth * (1f + (level - 1) / 5f));
		attackPower = Mathf.CeilToInt(baseAttack * (1f + (level - 1) / 5f));
		killExperience = Mathf.CeilToInt(baseExperience * (1f + (level - 1) / 2f));
		curHealth = maxHealth;
		isDead = false;
	}

	/// <summary>
	/// True while it survives the bite. A dead body returns false, so the biter eats it.
	/// </summary>
	public bool Bitten(int dmgAmount){
		if (isDead)
			return false;

		curHealth -= dmgAmount;
		ShowDamage(dmgAmount);

		if (curHealth <= 0) {
			Die();
			return false;
		}

		BecomeAggressive();
		return true;
	}

	void ShowDamage(int dmgAmount){
		// A free damage text follows this enemy until FreeDamageText lets it go.
		if (myDamageText == null)
			myDamageText = SimManager.instance.GetFreeDamageText();

		if (myDamageText != null) {
			myDamageText.GetComponent<UIFollowTarget>().target = myTransform;
			myDamageText.Add(-dmgAmount, Color.red, 0.5f, true);
			CancelInvoke("FreeDamageText");
			Invoke("FreeDamageText", 1f);
		}
	}

	void FreeDamageText(){
		myDamageText.GetComponent<UIFollowTarget>().target = null;
		myDamageText = null;
	}

	void Die(){
		isDead = true;
		curHealth = 0;
		// the body stops where it is
		myIdleBehavior.Eaten();

		SimManager.instance.KilledEnemy(killExperience, gameObject);
		if (SimManager.instance.curTarget == myTransform)
			SimManager.instance.LoseTarget();
	}

	public void BecomeAggressive(){
		if (!isDead) {
			isAggressive = true;
			// it chases the player instead of swimming idly
			myIdleBehavior.enabled = false;
		}
	}

	public void ReturnToIdle(){
		isAggressive = false;
		myIdleBehavior.enabled = true;
	}

	public void StunEnemy(){
		isStunned = true;
		CancelInvoke("EndStun");
		Invoke("EndStun", stunTime);
	}

	void EndStun(){
		isStunned = false;
	}

	public float GetCurHealthPercentage(){
		return (float)curHealth / maxHealth;
	}

	// Update is called once per frame
	void Update () {
		if (isAggressive) {
			Transform playerTransform = SimManager.instance.curPlayer.transform;
			myTransform.LookAt(playerTransform.position);

			if (Vector3.Distance(myTransform.position, playerTransform.position) > attackDistance) {
				myRigidbody.velocity = myTransform.forward * chaseSpeed;
			} else {
				myRigidbody.velocity = Vector3.zero;
				// A stunned enemy holds its attacks until the stun wears off.
				if (canAttack && !isStunned) {
					canAttack = false;
					SimManager.instance.curPlayer.HurtPlayer(attackPower);
					Invoke("AllowAttack", attackInterval);
				}
			}
		}
	}

	void AllowAttack(){
		canAttack = true;
	}
}
