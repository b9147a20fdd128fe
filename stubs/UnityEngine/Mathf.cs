// Stands in for the engine's UnityEngine.Mathf.
using System;

namespace UnityEngine
{
	/// <summary>Float maths helpers.</summary>
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Epsilon = float.Epsilon;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Min(float p_a, float p_b) => p_a < p_b ? p_a : p_b;
		public static int Min(int p_a, int p_b) => p_a < p_b ? p_a : p_b;
		public static float Max(float p_a, float p_b) => p_a > p_b ? p_a : p_b;
		public static int Max(int p_a, int p_b) => p_a > p_b ? p_a : p_b;
		public static float Abs(float p_v) => Math.Abs(p_v);
		public static int Abs(int p_v) => Math.Abs(p_v);
		public static float Sin(float p_v) => (float)Math.Sin(p_v);
		public static float Cos(float p_v) => (float)Math.Cos(p_v);
		public static float Sqrt(float p_v) => (float)Math.Sqrt(p_v);
		public static float Pow(float p_v, float p_p) => (float)Math.Pow(p_v, p_p);
		public static float Floor(float p_v) => (float)Math.Floor(p_v);
		public static float Ceil(float p_v) => (float)Math.Ceiling(p_v);
		public static float Round(float p_v) => (float)Math.Round(p_v);
		public static int FloorToInt(float p_v) => (int)Math.Floor(p_v);
		public static int CeilToInt(float p_v) => (int)Math.Ceiling(p_v);
		public static int RoundToInt(float p_v) => (int)Math.Round(p_v);
		public static float Clamp(float p_v, float p_min, float p_max) => p_v < p_min ? p_min : p_v > p_max ? p_max : p_v;
		public static int Clamp(int p_v, int p_min, int p_max) => p_v < p_min ? p_min : p_v > p_max ? p_max : p_v;
		public static float Clamp01(float p_v) => Clamp(p_v, 0f, 1f);
		public static float Lerp(float p_a, float p_b, float p_t) => p_a + (p_b - p_a) * Clamp01(p_t);
		public static bool Approximately(float p_a, float p_b) => Math.Abs(p_a - p_b) < Math.Max(1E-06f * Math.Max(Math.Abs(p_a), Math.Abs(p_b)), 1.1E-44f);
	}
}
