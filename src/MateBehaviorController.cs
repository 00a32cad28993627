using UnityEngine;

/// <summary>
/// A mate or a pup: wild until bonded, then it follows, waits or sits as told, and joins the pack's
/// tricks, treats, fights, sleep and den. Where it swims is worked out again by ResumeOrders after
/// each change.
/// </summary>
public class MateBehaviorController : MonoBehaviour {

	public bool				isBonded;
	public bool				isFollowing;
	public int				mateIndex;

	// animation
	[SerializeField]
	Animation				animationBody;

	[SerializeField]
	string					idleClipName;
	[SerializeField]
	string					swimClipName;
	[SerializeField]
	string					sitClipName;
	[SerializeField]
	string					sleepClipName;
	[SerializeField]
	string					howlClipName;
	[SerializeField]
	string					loveClipName;
	[SerializeField]
	string					attackClipName;
	[SerializeField]
	string					eatClipName;

	[SerializeField]
	float					followDistance = 4f;
	[SerializeField]
	float					attackDistance = 3f;
	[SerializeField]
	float					attackInterval = 1f;
	[SerializeField]
	float					eatDistance = 1.5f;

	Transform				myTransform;
	MateFollowBehavior		myFollowBehavior;
	MateAggressiveScript	myAggressiveScript;

	GameObject				treatToEat;
	bool					isEatingTreat;
	bool					isFighting;
	bool					isInDen;
	bool					isSleeping;
	bool					isSitting;
	bool					canBite = true;

	void Awake(){
		myTransform = transform;
		myFollowBehavior = GetComponent<MateFollowBehavior>();
		myAggressiveScript = GetComponent<MateAggressiveScript>();
	}

	public void SetBondedMode(bool bonded){
		isBonded = bonded;
		isInDen = false;
		if (bonded)
			FollowPlayer();
		else
			Idle();
	}

	public void FollowPlayer(){
		isFollowing = true;
		isSitting = false;
		ResumeOrders();
	}

	public void Idle(){
		isFollowing = false;
		isSitting = false;
		ResumeOrders();
	}

	public void Sit(){
		isFollowing = false;
		isSitting = true;
		ResumeOrders();
	}

	public void GetLoved(){
		PlayTrick(loveClipName);
	}

	public void Howl(){
		PlayTrick(howlClipName);
	}

	public void GoToSleep(){
		isSleeping = true;
		ResumeOrders();
	}

	public void WakeUp(){
		isSleeping = false;
		ResumeOrders();
	}

	public void EatTreat(GameObject treat){
		treatToEat = treat;
		isEatingTreat = true;
		ResumeOrders();
	}

	public void StartFighting(){
		isFighting = true;
		ResumeOrders();
	}

	public void StopFighting(){
		isFighting = false;
		ResumeOrders();
	}

	public void EnteredDen(){
		isInDen = true;
		myFollowBehavior.homePosition = SimManager.instance.GetDenCenter();
		ResumeOrders();
	}

	public void ExitDen(){
		isInDen = false;
		FollowPlayer();
	}

	// wild and unbonded again
	public void ResetMate(){
		isBonded = false;
		isInDen = false;
		isFighting = false;
		isEatingTreat = false;
		isSleeping = false;
		Idle();
	}

	/// <summary>
	/// First match wins: asleep it stays; else it swims to its treat, to the player's target, to its
	/// rest in the den, or after the player when following; else it stays where it is.
	/// </summary>
	void ResumeOrders(){
		Transform target = null;
		float stopDistance = followDistance;
		if (isSleeping) {
		} else if (isEatingTreat && treatToEat != null) {
			target = treatToEat.transform;
			stopDistance = eatDistance / 2f;
		} else if (isFighting && SimManager.instance.curTarget != null) {
			target = SimManager.instance.curTarget;
			stopDistance = attackDistance / 2f;
		} else if (isFollowing && !isInDen) {
			target = SimManager.instance.curPlayer.transform;
		}

		myFollowBehavior.followTarget = target;
		myFollowBehavior.goHome = target == null && isInDen && !isSleeping;
		myFollowBehavior.stopDistance = isInDen && target == null ? 1f : stopDistance;
		PlayOrderClip();
	}

	void PlayOrderClip(){
		string clipName = idleClipName;
		if (isSleeping)
			clipName = sleepClipName;
		else if (myFollowBehavior.followTarget != null)
			clipName = swimClipName;
		else if (isSitting)
			clipName = sitClipName;
		animationBody.CrossFade(clipName, 0.5f);
	}

	// a short clip, then back to the clip of what it is doing
	void PlayTrick(string clipName){
		animationBody.CrossFade(clipName, 0.2f);
		CancelInvoke("PlayOrderClip");
		Invoke("PlayOrderClip", 2f);
	}

	// Update is called once per frame
	void Update () {
		if (isEatingTreat) {
			// The first one there eats it; the others find it gone.
			if (treatToEat == null) {
				isEatingTreat = false;
				ResumeOrders();
			} else if (Vector3.Distance(myTransform.position, treatToEat.transform.position) < eatDistance) {
				Destroy(treatToEat);
				isEatingTreat = false;
				ResumeOrders();
				PlayTrick(eatClipName);
			}
		}

		if (isFighting) {
			Transform target = SimManager.instance.curTarget;
			// The fight ends when the target is gone: lost, sent back to its pool, or dead.
			if (target == null || !target.gameObject.activeInHierarchy) {
				StopFighting();
			} else if (canBite && Vector3.Distance(myTransform.position, target.position) < attackDistance) {
				canBite = false;
				Invoke("AllowBite", attackInterval);
				PlayTrick(attackClipName);
				if (!target.GetComponent<EnemyAggressiveScript>().Bitten(myAggressiveScript.GetAttackPower()))
					StopFighting();
			}
		}
	}

	void AllowBite(){
		canBite = true;
	}
}
