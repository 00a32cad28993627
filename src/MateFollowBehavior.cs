using UnityEngine;

/// <summary>
/// The family's movement: swims toward followTarget while it is set, else home when goHome is set,
/// and stops within stopDistance. MateBehaviorController decides where.
/// </summary>
public class MateFollowBehavior : MonoBehaviour {

	public Transform	followTarget;
	public Vector3		homePosition;
	public bool			goHome;
	public float		stopDistance = 4f;

	[SerializeField]
	float				swimSpeed = 6f;

	Transform			myTransform;

	void Awake(){
		myTransform = transform;
	}

	// A newborn pup's home is the den, and it swims there.
	public void SetBornVariables(Vector3 denCenter){
		homePosition = denCenter;
		followTarget = null;
		goHome = true;
	}

	// fixedUpdate is called a uniform amount of time per second
	void FixedUpdate () {
		Vector3 destination;
		if (followTarget != null)
			destination = followTarget.position;
		else if (goHome)
			destination = homePosition;
		else
			return;

		if (Vector3.Distance(myTransform.position, destination) > stopDistance) {
			myTransform.LookAt(destination);
			myTransform.position = Vector3.MoveTowards(myTransform.position, destination, swimSpeed * Time.deltaTime);
		}
	}
}
