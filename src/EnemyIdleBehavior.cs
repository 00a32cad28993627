using UnityEngine;

/// <summary>
/// Swims idly around initPosition, or away from a roar, by setting its rigidbody's velocity while
/// enabled. EnemyAggressiveScript disables it while it chases the player.
/// </summary>
public class EnemyIdleBehavior : MonoBehaviour {

	public Vector3			initPosition;

	[SerializeField]
	float					swimSpeed = 2f;
	[SerializeField]
	float					fleeSpeed = 8f;
	[SerializeField]
	float					fleeTime = 3f;
	[SerializeField]
	float					wanderRange = 8f;

	Transform				myTransform;
	Rigidbody				myRigidbody;
	EnemyAggressiveScript	myAggressiveScript;

	Vector3					swimTarget;
	Vector3					fleeFrom;
	bool					isFleeing;
	bool					isStopped;

	void Awake(){
		myTransform = transform;
		myRigidbody = rigidbody;
		myAggressiveScript = GetComponent<EnemyAggressiveScript>();
	}

	// Back from the pool, it swims again.
	void OnEnable(){
		ResetState();
	}

	// fixedUpdate is called a uniform amount of time per second
	void FixedUpdate () {
		// A kinematic body is held, as a fish in the shark's mouth is.
		if (isStopped || myRigidbody.isKinematic)
			return;

		Vector3 heading;
		if (isFleeing) {
			heading = (myTransform.position - fleeFrom).normalized * fleeSpeed;
		} else {
			// A new spot is picked on arrival, or when a new spawner moved initPosition away.
			if (Vector3.Distance(myTransform.position, swimTarget) < 1f || Vector3.Distance(initPosition, swimTarget) > wanderRange * 2f)
				swimTarget = initPosition + new Vector3(Random.Range(-wanderRange, wanderRange), Random.Range(-2f, 2f), Random.Range(-wanderRange, wanderRange));
			heading = (swimTarget - myTransform.position).normalized * swimSpeed;
		}

		myRigidbody.velocity = heading;
		myTransform.LookAt(myTransform.position + heading);
	}

	public void Flee(Vector3 fromPosition){
		fleeFrom = fromPosition;
		isFleeing = true;
		CancelInvoke("StopFleeing");
		Invoke("StopFleeing", fleeTime);
	}

	void StopFleeing(){
		isFleeing = false;
	}

	// All of its AI stops: eaten, dead, or carried home.
	public void Eaten(){
		myAggressiveScript.ReturnToIdle();
		isStopped = true;
		isFleeing = false;
		myRigidbody.velocity = Vector3.zero;
	}

	public void ResetState(){
		isStopped = false;
		isFleeing = false;
		// a new spot around initPosition is picked from where it is now
		swimTarget = myTransform.position;
	}
}
