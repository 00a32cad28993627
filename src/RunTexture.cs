using UnityEngine;

public class RunTexture : MonoBehaviour {
	public float offsetSpeed;
	public float offsetSpeedX;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Subtracts every frame regardless of frame time, so scroll speed follows frame rate.
		this.renderer.material.mainTextureOffset -= new Vector2(offsetSpeedX, offsetSpeed);
	}
}
