// Stands in for the engine's UnityEngine.Mathf.
using System;

namespace UnityEngine
{
	/// <summary>Float maths helpers.</summary>
	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Min(float p_a, float p_b) => p_a < p_b ? p_a : p_b;
		public static float Max(float p_a, float p_b) => p_a > p_b ? p_a : p_b;
		public static float Abs(float p_v) => Math.Abs(p_v);
		public static float Sin(float p_v) => (float)Math.Sin(p_v);
		public static float Sqrt(float p_v) => (float)Math.Sqrt(p_v);
		public static int CeilToInt(float p_v) => (int)Math.Ceiling(p_v);
		public static float Clamp(float p_v, float p_min, float p_max) => p_v < p_min ? p_min : p_v > p_max ? p_max : p_v;
		public static int RoundToInt(float p_v) => (int)Math.Round(p_v);
		public static int Clamp(int p_v, int p_min, int p_max) => p_v < p_min ? p_min : p_v > p_max ? p_max : p_v;
		public static float Clamp01(float p_v) => Clamp(p_v, 0f, 1f);
		public static float Lerp(float p_a, float p_b, float p_t) => p_a + (p_b - p_a) * Clamp01(p_t);
	}
}
