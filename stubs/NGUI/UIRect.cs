// Stand-in for the UI kit's (NGUI) UIRect: the common base of panels and widgets, holding an alpha.
using UnityEngine;

/// <summary>Base of UIPanel and UIWidget: anything with an alpha that TweenAlpha can fade.</summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>Opacity of this rectangle, 0..1.</summary>
	public abstract float alpha { get; set; }
}
