/*
 * Drives a swimming player creature from on-screen joysticks and keyboard keys. Update turns input
 * into per-frame force and rotation amounts and picks walk, run or idle animations, and
 * FixedUpdate applies those amounts to the rigidbody as forward force and relative torque.
 * Attacks, roaring and running clear the canAct, canRoar and isRunning flags and restore them
 * through delayed Invoke calls, keeping a mouth, swipe or roar trigger collider enabled for a
 * short window. Eating, biting and damage calls arrive from other objects and report to the
 * SimManager singleton, and water trigger enter and exit switch gravity and movement on or off.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {

	// main transform
	Transform 		myTransform;
	Rigidbody		myRigidbody;

	// camera
	public Transform 		camTarget;

	// animation
	[SerializeField]
	Transform 			upperBodyTransform;
	[SerializeField]
	Animation 			animationBody;

	// joysticks
	public UIJoystick 	speedJoystick;
	public UIJoystick 	turnJoystick;
	public UIJoystick 	fullJoystick;

	// colliders
	[SerializeField]
	SphereCollider		mouthCollider;

	[SerializeField]
	SphereCollider		swipeCollider;

	[SerializeField]
	SphereCollider		roarCollider;

	[SerializeField]
	Transform 			mouthTreatPosition;

	/// <summary>
	/// Scales both thrust and torque in FixedUpdate. Run adds 10 to it, and StopRunning, SetSize
	/// and ResetState recompute it as initForceMultiplier + (level - 1) / 100; at level 11 that is
	/// 20 + 0.1 = 20.1.
	/// </summary>
	float				forceMultiplier = 20f;
	public int			attackDamage;

	// animation vars
	[SerializeField]
	string[] 				idleClipNames;

	[SerializeField]
	string 				walkClipName;

	[SerializeField]
	string 				walkBackwardsClipName;

	[SerializeField]
	string 				runClipName;
	[SerializeField]
	float				runClipSpeed;

	[SerializeField]
	string 				runBackwardsClipName;

	[SerializeField]
	string 				roarClipName;

	[SerializeField]
	string 				roarFastClipName;

	[SerializeField]
	string 				attackClipName;

	[SerializeField]
	string 				runAtackClipName;

	[SerializeField]
	string 				attack2ClipName;

	[SerializeField]
	string 				runAtack2ClipName;

	[SerializeField]
	string 				hitClipName;

	[SerializeField]
	string 				swallowClipName;

	[SerializeField]
	string				eatFromFloorClipName;

	[SerializeField]
	string				deathClipName;

	[SerializeField]
	string				sitClipName;

	[SerializeField]
	string				sleepClipName;

	[SerializeField]
	string				pounceClipName;

	float				forceAmount;
	/// <summary>
	/// Captured once in Start as the base value that every recomputation of forceMultiplier starts
	/// from.
	/// </summary>
	float				initForceMultiplier;

	/// <summary>
	/// Starts at 1, so the level bonus (curLevel - 1) / 100 is 0 until SetSize runs.
	/// </summary>
	int					curLevel = 1;

	float				rotateAmountY;
	float				rotateAmountX;

	bool 				isWalking;
	bool 				isRunning;
	/// <summary>
	/// canAct blocks new attacks, roars and movement animations while an action plays. isAlive
	/// gates all input and is also cleared during sleep and the level-up roar.
	/// </summary>
	bool				canAct = true;
	bool				isAlive = true;
	/// <summary>
	/// Set by the turn-joystick hold and release messages; when true and in water, FixedUpdate
	/// eases pitch and roll back toward level.
	/// </summary>
	bool 				returnToLevel = true;
	bool				canRoar = true;
	bool				canMove = true;
	bool				isInvertedJoysticks;

	// audio
	[SerializeField]
	AudioClip 				walkSoundClip;

	[SerializeField]
	AudioClip 				runSoundClip;

	[SerializeField]
	AudioClip 				deathSoundClip;

	[SerializeField]
	AudioClip 				attackSoundClip;

	[SerializeField]
	AudioClip 				attack2SoundClip;

	[SerializeField]
	AudioClip 				jumpSoundClip;

	[SerializeField]
	AudioClip 				chewSoundClip;

	[SerializeField]
	AudioClip 				splashSoundClip;

	[SerializeField]
	HUDText			myHudText;

	[SerializeField]
	MobileSimpleRpgCamera	myCamController;

	// particle effects
	[SerializeField]
	ParticleSystem 			levelUpParticleEffect;

	[SerializeField]
	ParticleSystem			splashParticles;

	bool					isInWater;

	/// <summary>
	/// Caches the transform and rigidbody before Start or any other method uses them.
	/// </summary>
	void Awake(){
		myTransform = transform;
		myRigidbody = rigidbody;
	}

	// Use this for initialization
	void Start () {
		// The walk-backwards and run clips share runClipSpeed, and attack2 plays at triple speed.
		animationBody [walkBackwardsClipName].speed = runClipSpeed;
		animationBody [runClipName].speed = runClipSpeed;
		animationBody [attack2ClipName].speed = 3;
		// Must be read here, before any Run call raises forceMultiplier.
		initForceMultiplier = forceMultiplier;
	}

	public void SetInvertedJoysticks(bool isActive){
		// Stores the inverse of the argument, so passing true leaves the flag false and selects
		// the branch that negates the turn stick's y.
		isInvertedJoysticks = !isActive;
	}
	
	// Update is called once per frame
	void Update () {
		// Reset every frame so that FixedUpdate sees zero force and rotation when no input is
		// given.
		forceAmount = 0;
		rotateAmountY = 0;
		rotateAmountX = 0;



		if (isAlive) {
						// left joystick controls forward back / spins
						// right joystick controls just turning
						if(isInvertedJoysticks)
						{
							// Speed stick y / 8 is clamped to -5..12, so backward thrust is capped
							// lower: y = 40 gives 5, and y = -80 gives -10, clamped to -5. Both
							// sticks' x add to yaw at up to ±1.9 each, so yaw can reach ±3.8.
							forceAmount = Mathf.Clamp (speedJoystick.position.y / 8, -5, 12);
							rotateAmountY += Mathf.Clamp (speedJoystick.position.x / 20, -1.9f, 1.9f);
							rotateAmountY += Mathf.Clamp (turnJoystick.position.x / 20, -1.9f, 1.9f);		
							rotateAmountX = Mathf.Clamp(turnJoystick.position.y / 20, -1.9f, 1.9f);
						}
						else
						{

							forceAmount = Mathf.Clamp (speedJoystick.position.y / 8, -5, 12);
							rotateAmountY += Mathf.Clamp (speedJoystick.position.x / 20, -1.9f, 1.9f);
							rotateAmountY += Mathf.Clamp (turnJoystick.position.x / 20, -1.9f, 1.9f);		
							// Pitch from the turn stick is negated in this branch; y = 20 gives
							// -1.
							rotateAmountX = Mathf.Clamp(-turnJoystick.position.y / 20, -1.9f, 1.9f);

						}

						// Keys override the stick values. A and D replace the summed yaw rather
						// than adding to it.
						if (Input.GetKey (KeyCode.W)) {
								forceAmount = 4.4f;		
						} else if (Input.GetKey (KeyCode.S)) {
								forceAmount = -2;		
						}
						if (Input.GetKey (KeyCode.A)) {
							rotateAmountY = -1.9f;
						} else if (Input.GetKey (KeyCode.D)) {
							rotateAmountY = 1.9f;
						}
		
						// Only one action fires per frame, checked in H, J, K, L order.
						if (Input.GetKeyDown (KeyCode.H)) {
								Attack2 ();
						} else if (Input.GetKeyDown (KeyCode.J)) {
								Attack ();
						} else if (Input.GetKeyDown (KeyCode.K)) {
							Roar ();
						} else if (Input.GetKeyDown (KeyCode.L)){
							Run ();
						}
		
						if (canAct) {
			
								// if not wanting to move forward or backwards...
								if (forceAmount == 0) {
									// ...then return to idle, but not if already idle
									if (isWalking || !animationBody.isPlaying) {
										animationBody.CrossFade (idleClipNames [0], 0.5f);										
										isWalking = false;
									}
								} else {
										// bassed upon direction and if running or not, play animations
										if (!isRunning) {	
												// The sound clip is swapped only when nothing is
												// playing, so the current sound finishes first.
												if(audio.clip != walkSoundClip && !audio.isPlaying)
													audio.clip = walkSoundClip;
				
												if (forceAmount < 0)
														animationBody.CrossFade (walkBackwardsClipName, 0.5f);
												else
														animationBody.CrossFade (walkClipName, 0.5f);

										} else {
												if(audio.clip != runSoundClip && !audio.isPlaying)
													audio.clip = runSoundClip;
												animationBody.CrossFade (runClipName, 0.5f);
										}
										isWalking = true;
										// Movement sound starts only in water, at full volume;
										// StopRunning later drops the volume to 0.2.
										if (!audio.isPlaying && isInWater) {
											audio.volume = 1f;
											audio.Play ();
										}
					
								}

						}
		}
	}
	
	// fixedUpdate is called a uniform amount of time per second
	void FixedUpdate () {
		// While canMove is false, forward thrust stops, but the yaw and pitch torque below is
		// still applied.
		if(canMove)
			{
				myRigidbody.AddForce (myTransform.forward*forceAmount*forceMultiplier);

				if (isInWater) {
						// Each step moves pitch 10% and roll 20% of the way back to zero, using
						// LerpAngle so that 350° eases through 360° instead of sweeping back.
						if (returnToLevel == true)
								myTransform.localEulerAngles = new Vector3 (Mathf.LerpAngle (myTransform.eulerAngles.x, 0f, 0.1f), myTransform.eulerAngles.y, Mathf.LerpAngle (myTransform.eulerAngles.z, 0f, 0.2f));
						
				}

		}
		else if(!isInWater)
			{
				// Out of water and rising, this adds a fixed pitch torque plus a yaw term
				// proportional to the current yaw spin.
				if(myRigidbody.velocity.y > 0){
					myRigidbody.AddRelativeTorque (forceMultiplier * 4, myRigidbody.angularVelocity.y * forceMultiplier * 2, 0);
				}

			}
		
		myRigidbody.AddRelativeTorque (rotateAmountX*forceMultiplier, rotateAmountY*forceMultiplier, 0);
	}

	void ReleasedTurnJoystick(){
		returnToLevel = true;
	}

	void HoldingTurnJoystick(){
		returnToLevel = false;
	}

	void Roar(){
		// Timeline after a roar: the roar collider is open for 0.2 s, actions return after 0.5 s,
		// and another roar is allowed after 2 s. The fast clip is used while moving.
		if (canAct && canRoar && isAlive && SimManager.instance.HasEnergy()) {
			canAct = false;
			canRoar = false;
			string aniToUse = roarClipName;

			if(isRunning || isWalking)
				aniToUse = roarFastClipName;

			animationBody.Blend(aniToUse, 10f, 0.1f);

			roarCollider.enabled = true;
			Invoke ("DisableRoarCollider", 0.2f);

			SimManager.instance.MakeAllEnemiesReact(2);
			Invoke ("SetCanRoar", 2);
			Invoke ("AllowAct", 0.5f);
		}
	
	}

	void SetCanRoar(){
		canRoar = true;
	}

	void DisableRoarCollider(){
		roarCollider.enabled = false;
	}

	/// <summary>
	/// One of three swipes: a pounce when running and moving faster than 0.1, a run-attack blended
	/// over the walk when walking, or a standing attack. Every path opens swipeCollider and blocks
	/// actions for 0.5 s.
	/// </summary>
	void Attack(){
		if (canAct && isAlive && SimManager.instance.HasEnergy()) {
			animationBody.Stop ();
			string aniToUse = attackClipName;
			if (isRunning && myRigidbody.velocity.magnitude > .1f) {
					//do the pounce...
					canMove = false;
					// The pending 3 s StopRunning is cancelled and run now, so the multiplier
					// drops to its base and the timer cannot fire later.
					CancelInvoke("StopRunning");
					StopRunning();
					aniToUse = pounceClipName;
					animationBody.Play(aniToUse);
					// Sets a local-space velocity of 52 forward, reusing the current world y speed
					// as the local y, and converts it to world space.
					myRigidbody.velocity = myTransform.TransformDirection(new Vector3(0,myRigidbody.velocity.y,52f));
					Invoke("FinishedPounce", 0.3f);
					AudioSource.PlayClipAtPoint(jumpSoundClip, myTransform.position);
			}
			else if(isWalking)
			{
				 aniToUse = runAtackClipName;
				animationBody.CrossFade(walkClipName, 0.5f);
				animationBody.Blend(aniToUse, 3f, 0.1f);

				Invoke ("DisableSwipeCollider", .5f);

				AudioSource.PlayClipAtPoint(attackSoundClip, myTransform.position);
			}
			else
			{
				animationBody.CrossFade(aniToUse, 0.2f);
				Invoke ("DisableSwipeCollider", .5f);
				AudioSource.PlayClipAtPoint(attackSoundClip, myTransform.position);
			}

			canAct = false;

			swipeCollider.enabled = true;
			Invoke ("AllowAct", 0.5f);

			SimManager.instance.Attack(0.5f);
		
		}
	}

	/// <summary>
	/// Runs 0.3 s into a pounce: the body is stopped, movement returns 0.2 s later, and the swipe
	/// collider closes 0.3 s later.
	/// </summary>
	void FinishedPounce(){
		animationBody.Play(attackClipName);
		AudioSource.PlayClipAtPoint(attackSoundClip, myTransform.position);
		myRigidbody.velocity = Vector3.zero;
		Invoke ("AllowMove", 0.2f);
		Invoke ("DisableSwipeCollider", 0.3f);
	}

	void Attack2(){
		// The mouth collider stays open 0.3 s unless a bite or an eat call closes it first.
		if (canAct && isAlive && SimManager.instance.HasEnergy()) {
			// start the attack and disable moving for short time
			animationBody.Blend (attack2ClipName, 1f, 0.1f);

			// disable the mouth collider after time
			Invoke ("DisableMouthCollider", 0.3f);

			AudioSource.PlayClipAtPoint(attack2SoundClip, myTransform.position);

			// enable the mouth collider
			canAct = false;
			mouthCollider.enabled = true;
			Invoke ("AllowAct", 0.5f);

			SimManager.instance.Attack2(0.5f);
		}
	}

	void DisableMouthCollider(){
		mouthCollider.enabled = false;
	}

	void DisableSwipeCollider(){
		swipeCollider.enabled = false;
	}

	void AllowMove(){
		// Movement is restored only in water; after a pounce that ends on land, canMove stays
		// false until EnterWater sets it.
		if (isInWater)
						canMove = true;
	}

	void Run(){
		// The isRunning check stops boosts from stacking: one +10 lasts 3 s, so 20 becomes 30.
		if (isRunning == false && isAlive && SimManager.instance.HasEnergy()) {
				
			forceMultiplier += 10;
			isRunning = true;
			Invoke ("StopRunning", 3);
			SimManager.instance.Run(3f);
		}
	}

	public void HurtPlayer(int dmgAmount){
		if (isAlive) {
			// The hit animation plays only when no action is under way and starts 2 s into the
			// clip. Damage is always reported and shown as a red negative number.
			if(canAct)
			{
				animationBody.Stop();
				animationBody.Blend(hitClipName,.5f);
				animationBody[hitClipName].time = 2;
			}
			SimManager.instance.PlayerHit(dmgAmount);
			myHudText.Add(-dmgAmount, Color.red, 0.5f, true);
		}
	}

	void StopRunning(){
		// The value is recomputed instead of reduced by 10, so it keeps the level bonus.
		forceMultiplier = initForceMultiplier + (curLevel - 1) / 100f;
		isRunning = false;
		audio.volume = 0.2f;
	}

	public void OutOfEnergy(){
		StopRunning();
		// Cancels the pending timer so a run that ended early does not end again later.
		CancelInvoke("StopRunning");
	}

	void AllowAct(){
		canAct = true;
	}

	public void EatSnack(GameObject eatObject){
		// The eaten object is parented to the mouth collider's transform so it moves with the
		// head, then placed at mouthTreatPosition.
		mouthCollider.enabled = false;

		// store the fish object in the mouth and make him the parent
		eatObject.transform.parent = mouthCollider.transform;

		// shut off his AI so he doesnt move anymore
		eatObject.GetComponent<EnemyIdleBehavior>().Eaten();

		// move him to his mouth positione
		eatObject.transform.position = mouthTreatPosition.position;
		eatObject.transform.localEulerAngles = mouthTreatPosition.localEulerAngles;

		// make him kinematic so he will stay put
		Debug.Log(eatObject.rigidbody.isKinematic);
		// Velocity is cleared only on a non-kinematic body before it is made kinematic.
		if(!eatObject.rigidbody.isKinematic)
			eatObject.rigidbody.velocity = Vector3.zero;

		eatObject.rigidbody.isKinematic = true;

		// play the eating animation
		animationBody.CrossFade(swallowClipName, 0.5f);
		AudioSource.PlayClipAtPoint(chewSoundClip, myTransform.position);

		SimManager.instance.EatTreat();

		// A missing key reads as 0, so the first snack stores 1.
		int dinosEaten = PlayerPrefs.GetInt("DinosEaten");
		PlayerPrefs.SetInt("DinosEaten", dinosEaten+1);
	}

	public void EatSeagull(GameObject eatObject){
		mouthCollider.enabled = false;
		// Unlike EatSnack, the object is destroyed and no count is kept.
		Destroy (eatObject);

		// play the eating animation
		animationBody.CrossFade(swallowClipName, 0.5f);
		AudioSource.PlayClipAtPoint(chewSoundClip, myTransform.position);

		SimManager.instance.EatTreat();
	}

	public void EatEgg(GameObject eatObject){
		// free the egg for respawn
		eatObject.SetActive(false);

		// play the eating animation
		animationBody.CrossFade(swallowClipName, 0.5f);
		AudioSource.PlayClipAtPoint(chewSoundClip, myTransform.position);

		SimManager.instance.EatTreat();

		int eggsEaten = PlayerPrefs.GetInt("EggsEaten");
		PlayerPrefs.SetInt("EggsEaten", eggsEaten+1);


	}

	public void BiteEnemy(GameObject biteObject){
		EnemyAggressiveScript biteScript = biteObject.GetComponent<EnemyAggressiveScript>();

		mouthCollider.enabled = false;

		// True means the enemy survived and the target display is updated; false means it is
		// eaten.
		if (biteScript.Bitten(attackDamage)) {
						
			SimManager.instance.UpdateTargetEnemy(biteObject, biteScript.enemyName, biteScript.GetCurHealthPercentage());
				} else {
						// play the eating animation
						animationBody.CrossFade(eatFromFloorClipName, 0.2f);
						AudioSource.PlayClipAtPoint(chewSoundClip, myTransform.position);

						SimManager.instance.EatEnemy(biteObject);
				}

	}

	public void SwipeEnemy(GameObject biteObject){
		EnemyAggressiveScript biteScript = biteObject.GetComponent<EnemyAggressiveScript>();

		// Deals half damage with integer division, so 5 becomes 2. A swipe never eats.
		if (biteScript.Bitten(attackDamage / 2)) {
						SimManager.instance.UpdateTargetEnemy(biteObject, biteScript.enemyName, biteScript.GetCurHealthPercentage());
				}
	}

	public void StunEnemy(GameObject stunObject){
		stunObject.GetComponent<EnemyAggressiveScript>().StunEnemy();
	}

	public void PlayerKilled(){
		if (isAlive) {
			// Cancels every pending Invoke on this behaviour, so AllowAct, StopRunning and the
			// collider timers will not fire after death.
			CancelInvoke ();
			isAlive = false;
			collider.enabled = false;
			mouthCollider.enabled = false;
			animationBody.CrossFade (deathClipName, 0.2f);

			audio.volume = 1f;
			audio.PlayOneShot(deathSoundClip);


		}
	}

	// conditional reset
	public void ResetState(){
		isAlive = true;
		canAct = true;
		isRunning = false;
		isWalking = false;
		canRoar = true;
		canMove = true;
		// EnterWater also plays the splash, tells SimManager the player is in water and turns
		// gravity off.
		EnterWater();

		forceMultiplier = initForceMultiplier + (curLevel - 1) / 100f;
		collider.enabled = true;
		mouthCollider.enabled = false;
		roarCollider.enabled = false;
		PlayIdle ();
	}

	public void PlayIdle(){
		// The integer Random.Range excludes its maximum, so any idle clip can be picked.
		animationBody.CrossFade(idleClipNames[Random.Range(0, idleClipNames.Length)], 0.5f);
	}

	public void LeveledUp(){

		// play the particle effect for the level up
		levelUpParticleEffect.Play ();

	}

	public void PlayRoarAnimation(){
		// Clearing isAlive and canAct blocks input until DoneLevelingUp restores both 1.3 s later.
		isAlive = false;
		canAct = false;

		// idle but with roar animation sequence
		animationBody.CrossFade (roarClipName, 0.5f);
		audio.volume = 1;
		Invoke ("DoneLevelingUp", 1.3f);
	}

	public void Sleep(){
		canAct = false;
		// Input stays blocked until WakeUp sets both flags again.
		isAlive = false;
		animationBody.CrossFade(sleepClipName, 1f);

	}

	public void WakeUp(){
		canAct = true;
		isAlive = true;
		
		animationBody.CrossFade (sitClipName, 3f);
	}

	void DoneLevelingUp(){

		isAlive = true;
		canAct = true;
		PlayIdle ();
	}

	public void SetAttackDamage(int myLevel){
		// Integer division: level 5 gives 2 + 2 = 4.
		attackDamage = 2 + myLevel / 2;
	}

	public void SetSize(int myLevel){
		curLevel = myLevel;
		// Level 11 gives scale 1.6. Setting forceMultiplier here replaces any running boost still
		// in effect.
		float myScale = 1.5f + (myLevel - 1) / 100f;
		forceMultiplier = initForceMultiplier + (myLevel - 1) / 100f;
		
		myTransform.localScale = new Vector3 (myScale, myScale, myScale);
	}

	void LeaveWater()
	{
		SimManager.instance.PlayerInWater(false);
		isInWater = false;
		AudioSource.PlayClipAtPoint(splashSoundClip, myTransform.position);
		myRigidbody.useGravity = true;
		// With gravity on and canMove false, the body falls and gets no thrust until it re-enters
		// water.
		canMove = false;
		splashParticles.Play();
		
	}
	
	void EnterWater()
	{
		SimManager.instance.PlayerInWater(true);
		isInWater = true;
		AudioSource.PlayClipAtPoint(splashSoundClip, myTransform.position);
		myRigidbody.useGravity = false;
		canMove = true;
		splashParticles.Play();
	}

	void OnTriggerEnter(Collider colObj){
		if (colObj.tag == "Water")
		{
			// The isInWater check prevents a second splash and SimManager call on overlapping
			// water triggers.
			if(!isInWater)
			{
				EnterWater();
			}
		}
		else if(colObj.tag == "Fossil"){
			SimManager.instance.CollectFossil(colObj.gameObject);
		}
		else if(colObj.tag == "Den"){
			SimManager.instance.EnteredDen();
		}
		else if(colObj.tag == "Mate"){
			// The mate reported is the trigger's parent object; a trigger with no parent is
			// ignored.
			if(colObj.transform.parent != null)
				SimManager.instance.FoundMate(colObj.transform.parent.gameObject);
		}
	}


	void OnTriggerExit(Collider colObj){
		if (colObj.tag == "Water")
		{
			if(isInWater)
			{
				LeaveWater();
			}
		}else if(colObj.tag == "Den"){
			SimManager.instance.ExitDen();
		}
		else if(colObj.tag == "Mate"){
			SimManager.instance.LeftMate();
		}
	}
}
