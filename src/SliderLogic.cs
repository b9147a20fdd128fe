using UnityEngine;

public class SliderLogic : MonoBehaviour
{
    public UILabel label;

	// Use this for initialization
	public void Awake()
    {
	    // we do not use it
	}

	/// <summary>
	/// Slider ratio to a truncated percent, e.g. 0.256 shows "25%".
	/// </summary>
	private void OnSliderChange(float p_value)
    {
		if (this.label != null)
        {
			this.label.text = ((int)(p_value * 100)).ToString() + '%';
		}
	}
}
