// Small working replacement of the LeanTween calls that the game makes: move, moved every frame by a
// hidden runner object, and cancel.
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
	class Tween { public GameObject target; public Vector3 from, to; public float time, passed; }
	static List<Tween> tweens = new List<Tween>();
	static LeanTween runner;

	public static void move(GameObject gameObject, Vector3 to, float time)
	{
		if (runner == null) runner = new GameObject("~LeanTween").AddComponent<LeanTween>();
		tweens.Add(new Tween { target = gameObject, from = gameObject.transform.position, to = to, time = time });
	}

	public static void cancel(GameObject gameObject)
	{
		tweens.RemoveAll(t => t.target == gameObject);
	}

	void Update()
	{
		tweens.RemoveAll(t => t.target == null);
		foreach (Tween t in tweens.ToArray())
		{
			t.passed += Time.deltaTime;
			t.target.transform.position = Vector3.Lerp(t.from, t.to, t.passed / t.time);
			if (t.passed >= t.time) tweens.Remove(t);
		}
	}
}
