using UnityEngine;

/// <summary>
/// A chest to collect. The index is its chest number, 0 to 7, shared with SimManager's chest sprites,
/// facts and the "Fossil" + index pref.
/// </summary>
public class CollectableFossil : MonoBehaviour {

	public int			index;
}
