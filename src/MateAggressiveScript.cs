using UnityEngine;

/// <summary>
/// A family member's bite: its attack power grows with its level, which is 1 until it is told.
/// </summary>
public class MateAggressiveScript : MonoBehaviour {

	[SerializeField]
	int					baseAttackPower = 2;

	int					curLevel = 1;

	public void UpdateStatsForLevel(int newLevel){
		curLevel = newLevel;
	}

	public int GetAttackPower(){
		// The player's rule: a point for every two levels.
		return baseAttackPower + curLevel / 2;
	}
}
