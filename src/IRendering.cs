/// <summary>
/// Marker of the behaviours that draw the board.
/// </summary>
public interface IRendering
{
}
