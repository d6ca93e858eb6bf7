/*
 * Shows the distance run as a sprite number. LateUpdate finishes its own setup before doing
 * anything else. After that, each frame it divides the player's x position by 3.34 and shows the
 * floor of the result, with 0 for values at or below zero. Once the player is dead, updates stop
 * and the last value stays.
 */
using UnityEngine;

public class MileageController : MonoBehaviour {
    private PlayerController player;
    private SpriteNumber spriteNumber;

    private bool innerAwaked = false;

    public float mileage { get; private set; }

	void LateUpdate () {
	
        if( !innerAwaked ) {
            InnerAwake();
            return;
        }

        // After death, mileage keeps its last computed value.
        if( player.IsDead() ) {
            return;
        }

        // 3.34 ... mile
        mileage = player.transform.position.x / 3.34f;
        // For example, x = 10 gives about 2.99 and shows 2; a negative x shows 0.
        if( mileage > 0 ) {
            spriteNumber.number = Mathf.FloorToInt( mileage );
        } else {
            spriteNumber.number = 0;
        }

	}

    void InnerAwake() {
        
        if( !spriteNumber ) {
            spriteNumber = spriteNumber ?? transform.Find("MilleagePoint").GetComponent<SpriteNumber>();
            if( !spriteNumber ) {
                return;
            }
        }
        
        if( !player ) {
            player = RefCache.Get<PlayerController>( "PlayerController" );
            if( !player ) {
                return;
            }
        }
        
        // Shows the current value right away, which is 0 before the first update.
        spriteNumber.number = Mathf.FloorToInt(mileage);
        innerAwaked = true;
    }
}
