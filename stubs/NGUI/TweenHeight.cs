// Stand-in for the UI kit's (NGUI) TweenHeight: resizes the height of a widget.
using UnityEngine;

/// <summary>Tweens the height of the UIWidget on its object from "from" to "to".</summary>
public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	public int value
	{
		get
		{
			UIWidget l_widget = GetComponent<UIWidget>();
			return l_widget != null ? l_widget.height : 0;
		}
		set
		{
			UIWidget l_widget = GetComponent<UIWidget>();
			if (l_widget != null)
			{
				l_widget.height = value;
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

	/// <summary>Resizes p_widget from its current height to p_height in p_duration seconds.</summary>
	public static TweenHeight Begin(UIWidget p_widget, float p_duration, int p_height)
	{
		TweenHeight l_tween = Begin<TweenHeight>(p_widget.gameObject, p_duration);
		l_tween.to = p_height;
		return l_tween;
	}
}
