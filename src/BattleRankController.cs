/*
 * Shows the player's rank as a sprite and pops it. Each rank change swaps the sprite and sets the
 * scale to magnification. After that, every frame shrinks x and y by speed until both reach 1. The
 * scene controller is looked up each frame until it is found.
 */
using UnityEngine;

public class BattleRankController : MonoBehaviour
{

    public Sprite[] rankSprites;
	public float speed=0.03f;
	public Vector3 magnification=new Vector3(1.3f,1.3f,0);
	public bool debugflg=false;
	/// <summary>
	/// This starts at 0, so a first rank of 0 leaves the renderer's current sprite in place.
	/// </summary>
	int displayRank;

	private BattleSceneController scene;
	bool initialized = false;

	void Update(){
		if(!initialized)
		{
			initialize();
			return;
		}
        if (displayRank != scene.playerRank)
        {
            displayRank = scene.playerRank;
            int spriteIndex = displayRank;
            // Ranks past the last sprite reuse the last sprite.
            if (spriteIndex >= rankSprites.Length)
                spriteIndex = rankSprites.Length - 1;
            GetComponent<SpriteRenderer>().sprite = rankSprites[spriteIndex];
			transform.localScale=magnification;
        }
		// Setting debugflg replays the pop once without a rank change.
		if(debugflg)
		{
			transform.localScale=magnification;
			debugflg=false;
		}	
		// With the default values, going from 1.3 to 1.0 at 0.03 per frame takes 10 frames.
		if(transform.localScale.x>1f||transform.localScale.y>1f)
		{
			if(transform.localScale.x-speed>=1f)
			transform.localScale=new Vector3(transform.localScale.x-speed,transform.localScale.y,transform.localScale.x);
			else 
			transform.localScale=new Vector3(1.0f,transform.localScale.y,transform.localScale.x);
			
			if(transform.localScale.y-speed>=1f)
			transform.localScale=new Vector3(transform.localScale.x,transform.localScale.y-speed,transform.localScale.x);
			else 
			transform.localScale=new Vector3(transform.localScale.x,1f,transform.localScale.x);
		}
	}

	void initialize()
	{
		scene = RefCache.Get<BattleSceneController>("BattleSceneController");
		if(!scene)
			return;
		initialized = true;
	}
}
