/*
 * Makes a cloud one-way for players. Setup finds the child "InvisibleFloor[Player]", makes its
 * BoxCollider2D solid, and requires the camera reference before contacts are handled. While a
 * non-dashing player overlaps this object's trigger, it compares the player's "GroundCheck" child
 * height with the cloud. It tells the player to ignore the floor when below and to collide with it
 * when at or above the cloud.
 */
using UnityEngine;

//==================================================
/// <summary>
/// 雲の床に関する制御クラス
/// </summary>
//==================================================
public class BattleCloudFloor : MonoBehaviour
{
	private bool innerAwaked = false;
    /// <summary>
    /// The child collider, which is made solid so players can stand on it.
    /// </summary>
    private Transform playerFloor;
    /// <summary>
    /// Reassigned on each stay contact, so it always refers to the player currently being checked.
    /// </summary>
    private Transform playerGround;

    private BoxCollider2D floorCollider;

    private BattleCameraController runCamera;
    /// <summary>
    /// Overwritten on each stay contact. It is not kept between players.
    /// </summary>
    private BattlePlayerController player;


    void Update()
    {
        // Until setup succeeds, both Update and the trigger handler do nothing.
        if ( ! this.innerAwaked)
        {
            this.InnerAwake();
            return;
        }

    }

    void OnTriggerStay2D( Collider2D other )
    {
        if ( !this.innerAwaked ) return;

        if ( other.tag != "Player" ) return;

        this.player = other.GetComponent<BattlePlayerController>();

        // Dashing players are left in whatever floor state they already had.
        if ( this.player.isDashMode ) return;

        this.playerGround = this.player.transform.Find("GroundCheck");

        //プレイヤーの中心が雲下にあるか雲上にあるか
        if (this.UnderTheCloud())
        {
            //雲下にある場合
            this.player.SetCloudConfrict( false );
        }
        else
        {

            // Reached when the feet are no more than 0.5 below the cloud. For example, with the
            // cloud at y 5, feet at 4.6 are not below 4.5, so the floor is enabled.
            this.player.SetCloudConfrict( true );
        }

    }

    void InnerAwake()
    {
        // Keeps references already found, so a retry after a later step fails does not search
        // again.
        this.playerFloor = ( !this.playerFloor ) ? this.transform.Find( "InvisibleFloor[Player]" ) : this.playerFloor;

        if ( !this.playerFloor ) return;

        this.floorCollider = ( !this.floorCollider ) ? this.playerFloor.GetComponent<BoxCollider2D>() : this.floorCollider;

        if ( !this.floorCollider ) return;

        this.runCamera = ( !this.runCamera ) ? RefCache.Get<BattleCameraController>( "CameraController" ) : this.runCamera;

        if ( !this.runCamera ) return;

        // The child floor becomes solid. The parent object's trigger is what drives the per-player
        // switch.
        this.floorCollider.isTrigger = false;

        this.innerAwaked = true;
    }


    //! プレイヤーのYが雲より上
    private bool OverTheCloud()
    {
        return ( this.playerGround.position.y > this.transform.position.y );
    }

    //! プレイヤーのYが雲より下
    private bool UnderTheCloud()
    {
        // The 0.5 margin keeps a player whose feet sit slightly below the cloud top from dropping
        // through. The player counts as under only when the feet are more than 0.5 below.
        return (this.playerGround.position.y < this.transform.position.y - 0.5f);
    }
}
