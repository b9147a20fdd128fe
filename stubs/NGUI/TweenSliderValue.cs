// Stand-in for the UI kit's (NGUI-style) TweenSliderValue: slides a UISlider's value.
using UnityEngine;

/// <summary>Tweens the value of the UISlider on its object from "from" to "to".</summary>
public class TweenSliderValue : UITweener
{
	public float from;
	public float to;

	public float value
	{
		get
		{
			UISlider l_slider = GetComponent<UISlider>();
			return l_slider != null ? l_slider.value : 0f;
		}
		set
		{
			UISlider l_slider = GetComponent<UISlider>();
			if (l_slider != null)
			{
				l_slider.value = value;
			}
		}
	}

	protected override void OnUpdate(float p_factor, bool p_isFinished)
	{
		value = Mathf.Lerp(from, to, p_factor);
	}

	protected override void SetStartToCurrentValue()
	{
		from = value;
	}

	/// <summary>Slides the UISlider of p_go from its current value to p_value in p_duration seconds.</summary>
	public static TweenSliderValue Begin(GameObject p_go, float p_duration, float p_value)
	{
		TweenSliderValue l_tween = Begin<TweenSliderValue>(p_go, p_duration);
		l_tween.to = p_value;
		return l_tween;
	}
}
