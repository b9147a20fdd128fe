/// <summary>
/// Easing functions: t the elapsed time, b the start value, c the change, d the duration.
/// </summary>
public static class EasingCurves
{
	public static float easeInQuad(float p_t, float p_b, float p_c, float p_d)
	{
		float l_t = p_t / p_d;
		return p_c * l_t * l_t + p_b;
	}
}
