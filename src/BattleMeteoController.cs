/*
 * Moves a flying hazard left at a fixed horizontal speed and keeps its height pinned at the height
 * it had when it was set up. Initialize retries every frame until the camera, the player and the
 * scene are found and the scene reports itself initialized. It then turns off collisions between
 * this object's layer and the Battle layers of the other slots and plays a sound. After that,
 * FixedUpdate keeps reapplying velocityX, and Update keeps the height pinned and deactivates the
 * object once it is 27 units behind the camera.
 */
using UnityEngine;

//==================================================
/// <summary>
/// 隕石敵の制御用クラス
/// </summary>
//==================================================
public class BattleMeteoController : MonoBehaviour
{
    //! X速度
    public float velocityX = -10f;

	/// <summary>
	/// Cleared on each enable, so a pooled reuse captures its new height and runs setup again.
	/// </summary>
	private bool initialized = false;

    //! 位置
    private float positionY;

    //! ゲームシーン力
    private BattleSceneController scene;

    //! デスランカメラ
    private BattleCameraController battleCamera;

    //! プレイヤコントローラ
    private BattlePlayerController player;


	void OnEnable()
	{
		this.initialized = false;
	}

	//! アクティブ終了
	void OnDisable()
	{
		if(gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}

    void Update()
    {
        if (this.initialized == false)
        {
            this.Initialize();
            return;
        }

        var position = this.transform.position;

        // Pins y to the captured height, cancelling any vertical drift from gravity or collisions.
        if (position.y != this.positionY)
        {
            position = this.transform.position;
            position.y = this.positionY;
            this.transform.position = position;
        }


        position = this.battleCamera.transform.position;

        // For example, with the camera at x 100 and the meteor at 72, 100 - 27 = 73 > 72, so it is
        // turned off.
        if (position.x - 27.0f > this.transform.position.x)
        {
        	this.gameObject.SetActive(false);
            return ;
        }


    }

    void FixedUpdate()
    {
        if (this.initialized == false) return;

        // Velocity is written only when it differs, restoring velocityX after any collision
        // changed it.
        if (this.GetComponent<Rigidbody2D>().velocity.x != this.velocityX)
        {
            var velocity = this.GetComponent<Rigidbody2D>().velocity;

            velocity.x = this.velocityX;

            this.GetComponent<Rigidbody2D>().velocity = velocity;
        }
    }

    void Initialize()
    {
        // Taken on every attempt, so the height comes from the frame on which setup finally
        // completes.
        this.positionY = this.transform.position.y;

        this.battleCamera = this.battleCamera ?? RefCache.Get<BattleCameraController>("CameraController");

        if (this.battleCamera == false) return;

        this.player = this.player ?? RefCache.Get<BattlePlayerController>("PlayerController");

        if (this.player == false) return;
        
        this.scene = this.scene ?? RefCache.Get<BattleSceneController>("BattleSceneController");

        if (this.scene == false) return;

        // Waits for the scene's own setup before the layer rules and the sound.
        if (this.scene.initialized == false) return;
        
        
		// プレイヤは除外
		
		for( var i = 1; i <= 4; i++ )
		{
			// Layers Battle1 to Battle4 are checked, and the local player's slot is skipped, so
			// this layer still collides with that player. IgnoreLayerCollision is a global rule
			// between the two layers, not per object.
			if(i == this.player.slot) continue;

			Physics2D.IgnoreLayerCollision(this.gameObject.layer , LayerMask.NameToLayer("Battle" + i ),true );
		}
		
		if(this.scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay) AudioPlayer.PlaySE("Flying");


        this.initialized = true;
    }


}
