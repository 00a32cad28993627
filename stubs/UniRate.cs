// Plain stand-in for UniRate, the store's rating prompt: it only reports that the prompt would open.
using UnityEngine;

public class UniRate : MonoBehaviour
{
	public void UniRateUserWantToRate()
	{
		Debug.Log("UniRate: the store's rating prompt opens");
	}
}
