/*
 * Holds one recommended-cosplay entry on a scene object.
 */
using UnityEngine;

/**
 * コスプレ紹介データ
 */
public class GalaxyRecommendData : MonoBehaviour
{
	public GalaxyRecommend recommend;
}
