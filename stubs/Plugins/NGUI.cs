// Stand-in for the NGUI plug-in: widgets, buttons, tweens and localisation keep and move their values; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget {
	public string text = "";
	public UIFont font;
}

public class UISprite : UIWidget {
	public string spriteName;
	public float fillAmount = 1f;
}

public class UIFont {
	public string name;
	public UIFont (string name) { this.name = name; }
}

public class UIButton : MonoBehaviour {
	public float duration = 0.2f;
	/// <summary>
	/// A plain property here; in NGUI, setting it also switches the button's collider and its
	/// colour state.
	/// </summary>
	public bool isEnabled { get; set; } = true;
}

public class UIButtonKeys : MonoBehaviour {
	public bool startsSelected;
	public UIButtonKeys selectOnLeft, selectOnRight, selectOnUp;
}

public class UICamera : MonoBehaviour {
	/// <summary>
	/// A plain field here; in NGUI it is a property whose setter sends OnSelect to the old and new
	/// objects.
	/// </summary>
	public static GameObject selectedObject;
}

/// <summary>
/// Plays once from the current factor toward 1 (forward) or 0 (back) over duration, after delay,
/// in real time as NGUI does (pausing sets Time.timeScale near 0), then disables itself.
/// </summary>
public abstract class UITweener : MonoBehaviour {
	public float delay = 0f;
	public float duration = 1f;
	float factor, direction = 1f, startTime, lastTime;
	bool started;

	public void Play (bool forward) {
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	public void Reset () {
		started = false;
		factor = direction < 0f ? 1f : 0f;
		Sample(factor);
	}

	protected void OnDisable () { started = false; }

	protected void Update () {
		float now = Time.realtimeSinceStartup;
		if (!started) {
			started = true;
			startTime = now + delay;
			lastTime = now;
		}
		float delta = now - lastTime;
		lastTime = now;
		if (now < startTime) return;
		factor += (duration > 0f ? delta / duration : 1f) * direction;
		if (duration == 0f || factor > 1f || factor < 0f) {
			factor = Mathf.Clamp01(factor);
			Sample(factor);
			enabled = false;
		} else {
			Sample(factor);
		}
	}

	protected abstract void Sample (float f);
}

public class TweenPosition : UITweener {
	public Vector3 from, to;
	protected override void Sample (float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenRotation : UITweener {
	public Vector3 from, to;
	protected override void Sample (float f) { transform.localEulerAngles = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one, to = Vector3.one;
	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }
	protected override void Sample (float f) { scale = Vector3.Lerp(from, to, f); }
}

public class TweenAlpha : UITweener {
	public float from = 1f, to = 1f;
	float mAlpha = 1f;
	public float alpha {
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.alpha : mAlpha; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.alpha = value; mAlpha = value; }
	}
	protected override void Sample (float f) { alpha = Mathf.Lerp(from, to, f); }
}

public class TweenColor : UITweener {
	public Color from = Color.white, to = Color.white;
	public Color color {
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
	}
	protected override void Sample (float f) { color = Color.Lerp(from, to, f); }
}

/// <summary>
/// No language files are shipped, so every key is its own text in every language.
/// </summary>
public class Localization {
	static Localization mInstance;
	public static Localization instance { get { return mInstance ?? (mInstance = new Localization()); } }
	public string startingLanguage;
	public string currentLanguage { get; set; }

	/// <summary>
	/// Returns the key itself in this stub; NGUI looks the key up in the loaded language and falls
	/// back to the key only when it is missing.
	/// </summary>
	public static string Localize (string key) { return key; }
}
