// Stand-in for the UI kit's (NGUI) UILabel: a widget showing a text.
/// <summary>Widget showing a text.</summary>
public class UILabel : UIWidget
{
	public string text = string.Empty;
}
