// Stand-in for the UI kit's (NGUI) UISprite: a widget showing one sprite of an atlas.
/// <summary>Widget showing the atlas sprite named spriteName, filled up to fillAmount.</summary>
public class UISprite : UIWidget
{
	public string spriteName;
	private float _fillAmount = 1f;

	public float fillAmount
	{
		get { return _fillAmount; }
		set { _fillAmount = UnityEngine.Mathf.Clamp01(value); }
	}
}
