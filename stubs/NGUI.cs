// Small working replacement of the NGUI widgets, tweens and tools that the game calls, with the HUD
// Text add-on (HUDText, UIFollowTarget) and its joystick: they hold their values, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UISprite : MonoBehaviour
{
	public string spriteName = "";
	public float fillAmount;
}

public class UISlider : MonoBehaviour
{
	float currentValue;
	public float sliderValue { get { return currentValue; } set { currentValue = Mathf.Clamp01(value); } }
}

/// <summary>
/// Moves its value from the start to the end over the duration, frame by frame, while enabled; played
/// backwards it moves to the start. It disables itself when it gets there.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	float factor;
	float direction = 1f;

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	public void Reset()
	{
		factor = direction > 0f ? 0f : 1f;
		Sample(factor);
	}

	void Update()
	{
		factor = Mathf.Clamp01(factor + direction * Time.deltaTime / duration);
		Sample(factor);
		if (factor == (direction > 0f ? 1f : 0f)) enabled = false;
	}

	protected abstract void Sample(float at);
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	public float alpha = 1f;
	protected override void Sample(float at) { alpha = Mathf.Lerp(from, to, at); }
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void Sample(float at) { transform.localPosition = Vector3.Lerp(from, to, at); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void Sample(float at) { transform.localScale = Vector3.Lerp(from, to, at); }
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}

/// <summary>Keeps its widget on the target while one is set.</summary>
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;

	void Update()
	{
		if (target != null) transform.position = target.position;
	}
}

/// <summary>Floating texts, each gone once its stay is over.</summary>
public class HUDText : MonoBehaviour
{
	class Entry { public string text; public float stay; }
	List<Entry> entries;

	/// <summary>The texts on show now, for the host.</summary>
	public string shown { get { return entries == null ? "" : string.Join(" ", entries.ConvertAll(e => e.text)); } }

	public void Add(object obj, Color c, float stayDuration, bool rises)
	{
		if (entries == null) entries = new List<Entry>();
		entries.Add(new Entry { text = obj.ToString(), stay = stayDuration });
	}

	void Update()
	{
		if (entries == null) return;
		foreach (Entry e in entries) e.stay -= Time.deltaTime;
		entries.RemoveAll(e => e.stay <= 0f);
	}
}

/// <summary>A stick's offset from its centre; the host sets it while the stick is held.</summary>
public class UIJoystick : MonoBehaviour
{
	public Vector2 position;
}
