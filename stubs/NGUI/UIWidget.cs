// Stand-in for the UI kit's (NGUI) UIWidget: the base of labels, sprites and textures.
using UnityEngine;

/// <summary>A drawable element with a colour (its alpha) and a size in pixels.</summary>
public class UIWidget : UIRect
{
	public Color color = new Color(1f, 1f, 1f, 1f);
	public int width = 100;
	public int height = 100;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = Mathf.Clamp01(value); }
	}
}
