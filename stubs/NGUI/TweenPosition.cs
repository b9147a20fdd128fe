// Stand-in for the UI kit's (NGUI) TweenPosition: moves its object's local position.
using UnityEngine;

/// <summary>Tweens transform.localPosition of its object from "from" to "to".</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float p_factor, bool p_isFinished)
	{
		value = from * (1f - p_factor) + to * p_factor;
	}

	protected override void SetStartToCurrentValue()
	{
		from = value;
	}

	/// <summary>Moves p_go from its current local position to p_pos in p_duration seconds.</summary>
	public static TweenPosition Begin(GameObject p_go, float p_duration, Vector3 p_pos)
	{
		TweenPosition l_tween = Begin<TweenPosition>(p_go, p_duration);
		l_tween.to = p_pos;
		return l_tween;
	}
}
