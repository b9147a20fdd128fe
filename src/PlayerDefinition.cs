/// <summary>
/// One of the four local players as the dialogs show it: the name it is shown with (empty when none).
/// </summary>
public class PlayerDefinition
{
	private string name;

	public PlayerDefinition(string p_name)
	{
		this.name = p_name;
	}

	public string GetName()
	{
		return this.name;
	}
}
