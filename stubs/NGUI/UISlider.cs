// Stand-in for the UI kit's (NGUI) UISlider: a 0..1 value that tells its object when it changes.
using UnityEngine;

/// <summary>Slider value in 0..1; each change sends OnSliderChange(value) to its own object.</summary>
public class UISlider : MonoBehaviour
{
	private float _value = 1f;

	public float value
	{
		get { return _value; }
		set
		{
			float l_value = Mathf.Clamp01(value);
			if (l_value != _value)
			{
				_value = l_value;
				gameObject.SendMessage("OnSliderChange", _value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
