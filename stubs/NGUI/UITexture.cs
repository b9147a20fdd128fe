// Stand-in for the UI kit's (NGUI) UITexture: a widget showing a texture.
/// <summary>Widget showing mainTexture.</summary>
public class UITexture : UIWidget
{
	public UnityEngine.Texture mainTexture;
}
