using UnityEngine;

/// <summary>
/// Spins by a fixed amount per physics step, so speed depends on the fixed timestep.
/// </summary>
public class RotateConstantly : MonoBehaviour {
	
	Transform 		myTransform;
	[SerializeField]
	float 			rotationSpeed;
	// Use this for initialization
	void Start () {
		myTransform = transform;
	}
	
	// FixedUpdate is called a uniform amount of time per second
	void FixedUpdate () {
		// Degrees per FixedUpdate around the local Y axis.
		myTransform.Rotate (0, rotationSpeed, 0);
	}
}
