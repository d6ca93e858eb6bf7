/*
 * Leaves the tutorial when any collider enters this trigger. It starts a one-second white fade,
 * and once the fade finishes it restores full SE volume. It then loads Download, or Menu if the
 * stored MenuAccession flag is true.
 */
using UnityEngine;
using static Api;

public class GoToMenu : MonoBehaviour
{
	private bool trigger;
	private FadeController fade;
	private GameObject hand;

	private void Start()
	{
		fade = GameObject.Find("RunUICamera").transform.Find("Board").GetComponent<FadeController>();
	}

	private void Update()
	{
		if (trigger)
		{
			// The tap hand is looked up each frame until it is found, and is kept hidden while the
			// fade runs.
			if (!hand)
			{
				hand = GameObject.Find("TapAnimation");
			}
			if (hand)
			{
				hand.SetActive(false);
			}

			if (fade.IsFinishFadeIn())
			{
				AudioPlayer.volumeSE = 1.0f;

				bool isRankBossSkipped = false;
				if (GameData.userData.additionalStore.ContainsKey(AdditionalStoreKey.MenuAccession))
				{
					isRankBossSkipped = bool.Parse(GameData.userData.additionalStore[AdditionalStoreKey.MenuAccession].ToString());
				}

				if (!isRankBossSkipped)
				{
					SceneLoader.LoadLevel("Download");
				}
				else
				{
					SceneLoader.LoadLevel("Menu");
				}
			}
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (!trigger)
		{
			fade.color = Color.white;
			fade.duration = 1.0f;
			fade.SetInactive();
			fade.FadeIn();
			trigger = true;
		}
	}
}
