using UnityEngine;

/// <summary>
/// A pooled enemy's type and pool entry, and its answers to the player's roar and to its spawner
/// sending it home.
/// </summary>
public class EnemyBehaviorController : MonoBehaviour {

	public enum EnemyType {fish, fighter, person};

	public EnemyType		myEnemyType;
	// its entry in the pool list of its type
	public int				enemyIndex;

	[SerializeField]
	float					returnTime = 8f;

	EnemyIdleBehavior		myIdleBehavior;
	EnemyAggressiveScript	myAggressiveScript;

	void Awake(){
		myIdleBehavior = GetComponent<EnemyIdleBehavior>();
		myAggressiveScript = GetComponent<EnemyAggressiveScript>();
	}

	// A roar turns a fighter on the player; fish and people flee from it.
	public void React(){
		if (myEnemyType == EnemyType.fighter)
			myAggressiveScript.BecomeAggressive();
		else
			myIdleBehavior.Flee(SimManager.instance.curPlayer.transform.position);
	}

	public void ReturnToBase(Transform spawnerTransform){
		// Its AI stops and it is carried back inside the 10 s the spawner waits.
		myIdleBehavior.Eaten();
		LeanTween.move(gameObject, spawnerTransform.position, returnTime);
		// Once home it swims around its spawner again, if it was not pooled meanwhile.
		CancelInvoke("SwimAtBase");
		Invoke("SwimAtBase", returnTime);
	}

	void SwimAtBase(){
		// a dead body stays where it is
		if (myAggressiveScript.GetCurHealthPercentage() > 0f)
			myIdleBehavior.ResetState();
	}
}
