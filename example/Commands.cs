// The example's typed commands, one a line: what the player's hands, the sticks, the buttons and the
// physics triggers would do, and `show`, which prints what the HUD shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Commands
{
	/// <summary>
	/// Printed when a line cannot be parsed into a command, and by Program once before any input is
	/// read.
	/// </summary>
	public const string help = "commands: wait S | key K [S] | stick speed|turn X Y | send OBJECT METHOD [ARG] | show";

	/// <summary>
	/// Works in two phases. Parsing builds a closure, and the three parse exceptions turn into the
	/// help text. The closure then runs, and anything it throws is printed as its type name and
	/// message, so a bad line never ends the input loop.
	/// </summary>
	public static void Run(string line)
	{
		// Runs of spaces and tabs collapse. A blank line gives no words, so words[0] throws
		// IndexOutOfRangeException and the help text is printed.
		string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		Action command = null;
		try
		{
			// An unknown first word matches no case and leaves command null, which also prints the
			// help.
			switch (words[0])
			{
				case "wait":
					// "wait" alone throws IndexOutOfRangeException and "wait x" throws
					// FormatException, and both end in the help text.
					float seconds = Number(words[1]);
					command = () => Host.Step(seconds);
					break;
				case "key":
					// Case is ignored, so "key space" and "key Space" give the same KeyCode. An
					// unknown name throws ArgumentException.
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
					// With no seconds given, the key is held for 0 s.
					float held = words.Length > 2 ? Number(words[2]) : 0f;
					command = () => Host.Hold(key, held);
					break;
				case "stick":
					// Checking here, before the closure exists, sends a bad stick name to the help
					// text instead of failing when the command runs.
					if (words[1] != "speed" && words[1] != "turn") throw new ArgumentException(words[1]);
					float x = Number(words[2]), y = Number(words[3]);
					command = () => Stick(words[1], x, y);
					break;
				case "send":
					// The closure only reads words when it runs. The length check below it is what
					// makes "send" or "send OBJECT" print the help instead of an
					// IndexOutOfRangeException message from the second try.
					command = () => Send(words[1], words[2], words.Length > 3 ? words[3] : null);
					if (words.Length < 3) throw new IndexOutOfRangeException();
					break;
				case "show":
					command = () => Host.print(Show());
					break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			// Needed because send assigns its closure before its check throws. Without this, a
			// line that failed to parse would still run.
			command = null;
		}
		if (command == null)
		{
			Host.print(help);
			return;
		}
		try
		{
			command();
		}
		catch (Exception e)
		{
			// As the engine does, an error in a script is reported and the game goes on.
			Host.print(e.GetType().Name + ": " + e.Message);
		}
	}

	/// <summary>
	/// With the invariant culture, a dot is the decimal separator whatever the machine's locale.
	/// Bad text throws FormatException, which Run turns into the help text.
	/// </summary>
	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	// A held stick: the turn stick also tells the player it is held or released.
	static void Stick(string which, float x, float y)
	{
		PlayerController player = Scene.player;
		UIJoystick stick = which == "speed" ? player.speedJoystick : player.turnJoystick;
		stick.position = new Vector2(x, y);
		// Only (0, 0) counts as released: "stick turn 0 0" sends ReleasedTurnJoystick and "stick
		// turn 0.5 0" sends HoldingTurnJoystick. The speed stick only gets its position.
		if (stick == player.turnJoystick)
			player.gameObject.SendMessage(x == 0f && y == 0f ? "ReleasedTurnJoystick" : "HoldingTurnJoystick");
	}

	// ARG is a number, or the name of an object, handed over as the GameObject or its Collider.
	static void Send(string objectName, string method, string argument)
	{
		GameObject target = Host.Find(objectName);
		if (target == null)
		{
			Host.print("no object named " + objectName);
			return;
		}
		object value = null;
		float number;
		// A number is tried first, so "3" is always passed as the float 3 and never looked up as
		// an object name. Any other argument must name an object, or nothing is sent. With no
		// argument, value stays null.
		if (argument != null && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			value = number;
		else if (argument != null && (value = Host.Find(argument)) == null)
		{
			Host.print("no object named " + argument);
			return;
		}
		// nothing touches or bites an object that is switched off, such as one waiting in its pool
		if (value is GameObject && !((GameObject)value).activeInHierarchy)
		{
			Host.print(argument + " is not active");
			return;
		}
		target.SendMessage(method, value);
	}

	/// <summary>
	/// Every label, slider, sprite and cooldown of SimManager, the panels that are on, day or night,
	/// rain, the player, the family and the enemies out of their pools.
	/// </summary>
	public static string Show()
	{
		SimManager sim = Scene.sim;
		Transform playerTransform = Scene.player.transform;
		List<string> labels = new List<string>(), sliders = new List<string>(), sprites = new List<string>(), panels = new List<string>(), cooldowns = new List<string>(), texts = new List<string>();
		// Walks only SimManager's non-public instance fields marked SerializeField, each holding
		// one widget or an array of them.
		foreach (FieldInfo field in typeof(SimManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField))))
		{
			object value = field.GetValue(sim);
			// Unlockable items are not engine objects, so each is replaced by its label and the
			// colour labels show like any other label.
			if (value is SimManager.UnlockableItem[]) value = ((SimManager.UnlockableItem[])value).Select(item => item.itemLabel).ToArray();
			// OfType keeps the engine objects of an array and drops nulls. A single value that is
			// not an engine object becomes one null item, which no branch below takes.
			UnityEngine.Object[] items = value is Array ? ((Array)value).OfType<UnityEngine.Object>().ToArray() : new[] { value as UnityEngine.Object };
			for (int i = 0; i < items.Length; i++)
			{
				// Array elements are named by index, e.g. treatCountLabels[2].
				string name = field.Name + (value is Array ? "[" + i + "]" : "");
				// The first matching type wins. Empty labels are left out, and so are enabled
				// sprites with no name. A disabled sprite is marked (off), and a skill button
				// shows only while its cooldown is above 0. A GameObject counts only when it is
				// active itself and a direct child of the GUI root.
				if (items[i] is UILabel label && label.text != "") labels.Add(name + "=" + label.text);
				else if (items[i] is UISlider slider) sliders.Add(name + "=" + slider.sliderValue.ToString("0.00"));
				else if (items[i] is UISprite sprite && (sprite.spriteName != "" || !sprite.enabled)) sprites.Add(name + "=" + sprite.spriteName + (sprite.enabled ? "" : "(off)"));
				else if (items[i] is SkillButton button && Cooldown(button) > 0f) cooldowns.Add(name + "=" + Cooldown(button).ToString("0.00"));
				else if (items[i] is HUDText text && text.shown != "") texts.Add(name + " on " + text.GetComponent<UIFollowTarget>().target + ": " + text.shown);
				else if (items[i] is GameObject panel && panel.activeSelf && panel.transform.parent == Scene.gui) panels.Add(name);
			}
		}
		// Scene.Get reads the private field by reflection and throws MissingFieldException if it
		// is missing. An empty text leaves out the "shows" part.
		string playerSays = ((HUDText)Scene.Get(Scene.player, "myHudText")).shown;
		return string.Join("\n", new[] {
			"time " + Time.time.ToString("0.00") + " s, " + (sim.isDaytime ? "day" : "night") + ", rain " + (((ParticleSystem)Scene.Get(sim, "rainParticles")).isPlaying ? "on" : "off") + (Scene.gui.gameObject.activeSelf ? "" : ", GUI hidden"),
			"player at " + playerTransform.position + ", level " + ((UILabel)Scene.Get(sim, "stats_levelLabel")).text + ", size " + playerTransform.localScale.x.ToString("0.00")
				+ ", clip " + Scene.player.GetComponent<Animation>().playing + (playerSays == "" ? "" : ", shows " + playerSays)
				+ ", map icon " + ((Transform)Scene.Get(sim, "map_PlayerIconTransform")).localPosition + ", colour " + ((Material)Scene.Get(sim, "playerMat")).mainTexture + ", volume " + AudioListener.volume.ToString("0.0"),
			"labels: " + string.Join(" | ", labels),
			"sliders: " + string.Join(" | ", sliders),
			"sprites: " + string.Join(" | ", sprites),
			"panels on: " + string.Join(" ", panels),
			"cooldowns: " + string.Join(" ", cooldowns),
			"damage texts: " + string.Join(" | ", texts),
			"family: " + string.Join(" | ", Host.Objects.Where(go => go.GetComponent<MateBehaviorController>() != null).Select(Family)),
			"enemies: " + string.Join(" | ", Host.Objects.Where(go => go.activeInHierarchy && go.GetComponent<EnemyAggressiveScript>() != null).Select(Enemy)),
			"scenery: coral turned " + Host.Find("coral").transform.eulerAngles.y.ToString("0") + " degrees, sea surface offset " + Host.Find("seaSurface").GetComponent<Renderer>().material.mainTextureOffset });
	}

	/// <summary>
	/// Every SkillButton built by Scene carries a UISprite as cooldownSprite, and its fill amount
	/// is the cooldown shown.
	/// </summary>
	static float Cooldown(SkillButton button)
	{
		return ((UISprite)Scene.Get(button, "cooldownSprite")).fillAmount;
	}

	/// <summary>
	/// No activity check is made here, unlike the enemy list.
	/// </summary>
	static string Family(GameObject go)
	{
		MateBehaviorController mate = go.GetComponent<MateBehaviorController>();
		return go.name + " at " + go.transform.position + " " + go.GetComponent<Animation>().playing + (mate.isBonded ? " bonded" : "") + (mate.isFollowing ? " following" : "");
	}

	static string Enemy(GameObject go)
	{
		// Health as a percentage: 0.75 prints as 75%.
		return go.name + " at " + go.transform.position + " health " + go.GetComponent<EnemyAggressiveScript>().GetCurHealthPercentage().ToString("0%");
	}
}
