/// <summary>
/// Pairs a texture and identifier with the rectangle and depth of its last placement; sorting items
/// orders them by ascending lastZ, using the sign of the float difference rather than casting it.
/// </summary>
public class CarouselItem : System.IComparable<CarouselItem>
{
    public UnityEngine.Texture texture;
    public string identifier;
    public UnityEngine.Rect lastRect;
    public float lastZ;

    public CarouselItem(UnityEngine.Texture p_texture, string p_identifier)
    {
        this.texture = p_texture;
        this.identifier = p_identifier;
        this.lastRect = new UnityEngine.Rect();
        this.lastZ = 0;
    }

    int System.IComparable<CarouselItem>.CompareTo(CarouselItem other)
    {
		float diff = this.lastZ - other.lastZ;
		return (diff < 0 ? -1 : (diff > 0 ? 1 : 0));		
    }
}
