/*
 * Maps a progress t from 0 to 1 through one of the named curves, then uses that result to blend
 * between two floats or two vectors.
 */
using UnityEngine;

/// <summary>
/// イージング関数
/// t は 0～1 の経過率で、Interpolation は 0～1 の補間率を返す。
/// </summary>
public static class Easing
{
	public enum Type
	{
		Linear,
		InQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		OutSine,
		InOutSine,
		InOutCirc,
	}

	public static float Interpolation(float t, Type type)
	{
		switch (type)
		{
		case Type.InQuad:
			return t * t;
		case Type.InOutQuad:
			// Both halves meet at t = 0.5 with 0.5; t = 0.25 gives 0.125.
			return (t < 0.5f) ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		case Type.InCubic:
			return t * t * t;
		case Type.OutCubic:
			return 1f - (1f - t) * (1f - t) * (1f - t);
		case Type.OutSine:
			return Mathf.Sin(t * Mathf.PI * 0.5f);
		case Type.InOutSine:
			return 0.5f - Mathf.Cos(t * Mathf.PI) * 0.5f;
		case Type.InOutCirc:
			// Two quarter circles joined at t = 0.5. Values of t outside 0 to 1 make the square
			// root negative and give NaN.
			return (t < 0.5f) ? (1f - Mathf.Sqrt(1f - 4f * t * t)) * 0.5f : (1f + Mathf.Sqrt(1f - 4f * (1f - t) * (1f - t))) * 0.5f;
		case Type.Linear:
		// Linear and any unlisted value return t unchanged.
		default:
			return t;
		}
	}

	public static float Apply(float from, float to, float t, Type type)
	{
		// t is not clamped, so Linear with t = 1.5 lands past to by half the span.
		return from + (to - from) * Interpolation(t, type);
	}

	public static Vector3 Apply(Vector3 from, Vector3 to, float t, Type type)
	{
		return from + (to - from) * Interpolation(t, type);
	}
}
