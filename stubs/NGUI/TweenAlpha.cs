// Stand-in for the UI kit's (NGUI) TweenAlpha: fades the panel or widget of its object.
using UnityEngine;

/// <summary>Tweens the alpha of the UIRect (panel or widget) on its object from "from" to "to".</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	/// <summary>Current alpha of the object's panel or widget.</summary>
	public float value
	{
		get { return GetComponent<UIRect>().alpha; }
		set { GetComponent<UIRect>().alpha = value; }
	}

	protected override void OnUpdate(float p_factor, bool p_isFinished)
	{
		value = Mathf.Lerp(from, to, p_factor);
	}

	protected override void SetStartToCurrentValue()
	{
		from = value;
	}

	/// <summary>Fades p_go from its current alpha to p_alpha in p_duration seconds, after p_delay.</summary>
	public static TweenAlpha Begin(GameObject p_go, float p_duration, float p_alpha, float p_delay = 0f)
	{
		TweenAlpha l_tween = Begin<TweenAlpha>(p_go, p_duration, p_delay);
		l_tween.to = p_alpha;
		return l_tween;
	}
}
