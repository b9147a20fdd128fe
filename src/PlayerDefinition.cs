/// <summary>
/// One of the four local players: its identifier and the name it is shown with (empty when none).
/// </summary>
public class PlayerDefinition
{
	private string identifier;
	private string name;

	public PlayerDefinition(string p_identifier, string p_name)
	{
		this.identifier = p_identifier;
		this.name = p_name ?? string.Empty;
	}

	public string GetIdentifier()
	{
		return this.identifier;
	}

	public string GetName()
	{
		return this.name;
	}
}
