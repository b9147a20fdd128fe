// Stand-in for the UI kit's (NGUI) TweenWidth: resizes the width of a widget.
using UnityEngine;

/// <summary>Tweens the width of the UIWidget on its object from "from" to "to".</summary>
public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	public int value
	{
		get
		{
			UIWidget l_widget = GetComponent<UIWidget>();
			return l_widget != null ? l_widget.width : 0;
		}
		set
		{
			UIWidget l_widget = GetComponent<UIWidget>();
			if (l_widget != null)
			{
				l_widget.width = value;
			}
		}
	}

	protected override void OnUpdate(float p_factor, bool p_isFinished)
	{
		value = Mathf.RoundToInt(from * (1f - p_factor) + to * p_factor);
	}

	protected override void SetStartToCurrentValue()
	{
		from = value;
	}

	/// <summary>Resizes p_widget from its current width to p_width in p_duration seconds.</summary>
	public static TweenWidth Begin(UIWidget p_widget, float p_duration, int p_width)
	{
		TweenWidth l_tween = Begin<TweenWidth>(p_widget.gameObject, p_duration);
		l_tween.to = p_width;
		return l_tween;
	}
}
