/*
 * Borrows fish, fighter or human enemies from SimManager when an object tagged SpawnEnabler enters
 * its trigger, scatters them around the spawner, and hands them back after the enabler leaves. On
 * exit each enemy is first sent back toward the spawner, and the list is returned 10 seconds
 * later. Re-entering within that window cancels the return and keeps the same enemies.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProximityEnemySpawner : MonoBehaviour {

	public enum SpawnerType {fish, fighter, person};

	Transform			myTransform;
	public List<GameObject> myDinos = new List<GameObject>();
	public bool			isActive;
	[SerializeField]
	SpawnerType			mySpawnType;
	[SerializeField]
	int					maxFishToSpawn = 10;
	// Use this for initialization
	void Start () {
		myTransform = transform;

	}
	
	void ActivateSpawner(){
		if (isActive == false) {
				isActive = true;

			if(mySpawnType == SpawnerType.fighter)
			{
				myDinos = SimManager.instance.GetDinosaurs();			
			}
			else if(mySpawnType == SpawnerType.person){
				// Humans are borrowed only in daytime; otherwise the list stays as it was, empty
				// after a previous Clear. The integer Random.Range with 10 gives 5 to 9.
				if(SimManager.instance.isDaytime)
					myDinos = SimManager.instance.GetSnackHuman(Random.Range(maxFishToSpawn/2,maxFishToSpawn));
				
			}
			else
			{
				myDinos = SimManager.instance.GetSnackFish(Random.Range(maxFishToSpawn/2,maxFishToSpawn));
			}

				foreach(GameObject dino in myDinos)
				{
				dino.SetActive(true);
				float bounds = 8f;

				// Humans are spread ±8 on x and z at the spawner's height; others ±16 with ±2 of
				// vertical jitter.
				if(mySpawnType == SpawnerType.person)
				{
					dino.transform.position = new Vector3(Random.Range(myTransform.position.x - bounds, myTransform.position.x + bounds), 
					                                      myTransform.position.y,
					                                      Random.Range(myTransform.position.z - bounds, myTransform.position.z + bounds));
				}
				else
				{
				dino.transform.position = new Vector3(Random.Range(myTransform.position.x - bounds * 2, myTransform.position.x + bounds * 2), 
				                                      Random.Range(myTransform.position.y - 2, myTransform.position.y + 2),
				                                      Random.Range(myTransform.position.z - bounds * 2, myTransform.position.z + bounds * 2));
				}

					dino.transform.eulerAngles = new Vector3(0,Random.Range(0f,360f), 0);

					// Each enemy's idle home is the spawner's centre, not its own random spot.
					dino.GetComponent<EnemyIdleBehavior>().initPosition = myTransform.position;
					}
			} else {
				// Re-entry while still active cancels the pending hand-back.
				CancelInvoke ("DeactivateSpawner");
			}
	
	}

	void DeactivateSpawner(){
		isActive = false;
		if(mySpawnType == SpawnerType.fighter)
		{
			SimManager.instance.ReturnDinosaurs(myDinos);
		}
		else if(mySpawnType == SpawnerType.person){
			SimManager.instance.ReturnSnackHuman(myDinos);
		}
		else{
			SimManager.instance.ReturnSnackFish(myDinos);
		}
		// Cleared so the next activation does not reuse enemies already returned.
		myDinos.Clear();
	}
	
	void BeginDeactivation(){
		foreach (GameObject dino in myDinos) {
			dino.GetComponent<EnemyBehaviorController>().ReturnToBase(myTransform);
				}
		Invoke ("DeactivateSpawner", 10);
	}

	void OnTriggerEnter(Collider colObj){
				if (colObj.tag == "SpawnEnabler")
						ActivateSpawner ();
		}

		void OnTriggerExit(Collider colObj){
				if (colObj.tag == "SpawnEnabler")
						BeginDeactivation ();
		}
}
