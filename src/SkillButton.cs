using UnityEngine;

/// <summary>
/// Ability button: Fire fills its cooldown sprite, which then empties over the cool time.
/// </summary>
public class SkillButton : MonoBehaviour {

	[SerializeField]
	UISprite			cooldownSprite;

	float				coolTime;
	float				coolTimeLeft;

	public void Fire(float newCoolTime){
		coolTime = newCoolTime;
		coolTimeLeft = newCoolTime;
		cooldownSprite.fillAmount = 1f;
	}

	// Update is called once per frame
	void Update () {
		if (coolTimeLeft > 0) {
			coolTimeLeft -= Time.deltaTime;
			cooldownSprite.fillAmount = Mathf.Clamp01(coolTimeLeft / coolTime);
		}
	}
}
