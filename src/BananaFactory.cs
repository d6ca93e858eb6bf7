/*
 * Spawns a timed stream of pooled banana objects. StartBananaMode sets how many to spawn and
 * spaces them evenly over duration. Update then spawns one each time the timer passes the
 * interval, and it stops by calling EndBananaMode when the count has gone below zero. Each spawn
 * is placed at startPosition offset from the current camera position and parented to this factory.
 * Update does nothing until InnerAwake has cached both the camera and the scene.
 */
using UnityEngine;
using UniLinq;

/// <summary>
/// おじゃまバナナの生成制御クラス
/// </summary>
//==================================================
public class BananaFactory : MonoBehaviour
{
	/// <summary>
	/// Stays false until both RefCache lookups succeed. Until then Update only retries the lookup.
	/// </summary>
	private bool innerAwake = false;
	
	// バナナ生成中
	private bool bananaMode = false;
	
	//!　プレハブ
	[SerializeField] public GameObject prefabs;
	/// <summary>
	/// Holds just the most recent spawn, and it is overwritten on each BananaCreate.
	/// </summary>
	private GameObject instance;	
	
	/// <summary>
	/// Fetched again from PoolContainer on every spawn, keyed by the prefab.
	/// </summary>
	private PrefabPool pool;
	
	//! バナナ生成数
	private int factoryCount = 0;
	
	//! バナナ生成間隔
	private float factoryInterval = 0.5f;
	
	// バナナ生成タイマ
	private float timer = 0;

    //! おじゃまバナァナ生成(カメラ位置を基準に座標系を合わせる)
    public Vector3 startPosition = new Vector3(-24.0f, 10.0f, 0.0f);//! 初期位置

	//! 作成時間
	public float duration = 10;	//バナナが降り終わるまでの時間

    private BattleCameraController runCamera;

	//! ゲームシーン力
	private BattleSceneController scene;
	
	
	/// <summary>
	/// Each frame does at most one step: finish setup, or advance the spawn timer, or spawn, or
	/// end.
	/// </summary>
	void Update()
	{
		if( ! this.innerAwake )
		{
			this.InnerAwake();
			return ;
		}

		if(!this.bananaMode)
		{
			return ;
		}

		// The timer is reset only when a banana spawns, so the time spent waiting adds up across
		// frames.
		timer += Time.deltaTime;

		if(timer < factoryInterval)
		{
			return ;
		}

		// The test is >= 0, so a count of 3 spawns at counts 3, 2, 1 and 0, which is four bananas,
		// and the mode ends on the next tick. A null prefab ends the mode at once.
		if(this.prefabs != null && this.factoryCount >= 0)
		{
			this.BananaCreate();
			factoryCount --;
			timer = 0;
		}
		else
		{
			this.EndBananaMode();
		}


	}

	void BananaCreate()
	{
		// Adds the camera position so that spawns follow the scrolling view. z is then forced to 0
		// to keep them on the gameplay plane.
		var position = this.startPosition + this.runCamera.transform.position;
		position.z = 0;


		pool = PoolContainer.GetPool(this.prefabs.gameObject);

		instance = pool.AllocateInstance();
		// Spawns are parented to this factory. Their position is then set in world space.
		instance.transform.parent = this.transform;
		instance.transform.position =  position;
		
		// SE
		if(this.scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay ) AudioPlayer.PlaySE("Banana");


	}

	public void StartBananaMode(int count)
	{
		if(this.prefabs == null)
		{
			return ;
		}

		// The voice line plays only in the GamePlay mode.
		if(this.scene.gameModeType == (int)BattleSceneController.GameModeType.GamePlay ) AudioUtil.PlayVoice("banana_coming");

		// 発生
		factoryCount = count;
		timer = 0;
		// Spreads the spawns over duration. For example, 10 / 4 gives one every 2.5 s. A count of
		// 0 makes the interval infinite, so Update keeps returning early until EndBananaMode is
		// called.
		factoryInterval = this.duration / count;
		this.bananaMode = true;
	}

	public void EndBananaMode()
	{
		this.bananaMode = false;
	}

    /// <summary>
    /// The camera must be found before the scene is looked up. A failure leaves innerAwake false,
    /// and the whole lookup is retried next frame.
    /// </summary>
    void InnerAwake()
    {
        this.runCamera = RefCache.Get<BattleCameraController>("CameraController");

        if (!this.runCamera) return;

        this.scene = RefCache.Get<BattleSceneController>("BattleSceneController");

        if (!this.scene) return;

        this.innerAwake = true;
    }
}
