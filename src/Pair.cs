/// <summary>
/// Two values kept together.
/// </summary>
public class Pair<T1, T2>
{
	public T1 First;
	public T2 Second;

	public Pair(T1 p_first, T2 p_second)
	{
		this.First = p_first;
		this.Second = p_second;
	}
}
