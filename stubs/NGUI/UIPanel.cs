// Stand-in for the UI kit's (NGUI) UIPanel: a group of widgets with a shared alpha.
/// <summary>Panel holding an alpha for all the widgets under it.</summary>
public class UIPanel : UIRect
{
	private float _alpha = 1f;

	public override float alpha
	{
		get { return _alpha; }
		set { _alpha = UnityEngine.Mathf.Clamp01(value); }
	}
}
