/*
 * Shared base for event UFO enemies. It holds the tuning values, lazily wraps the child Animator
 * and looks up the camera. It also offers helpers that subclasses call around their UpdateImpl:
 * replacing score and fire points from the run settings, spawning pooled smoke, and applying the
 * defeat effect to the player.
 */
using UnityEngine;

/// <summary>
/// イベントUFOの基底
/// 得点・成長ポイントの設定、アニメーション、煙の放出、倒した時のプレイヤーへの効果をまとめる。
/// 動きは派生クラスの UpdateImpl が受け持つ。
/// </summary>
public abstract class EventUFOBaseController : MonoBehaviour
{
	/// <summary>
	/// 臨時UFO出現イベントの番号（イベントポイント・回数の Lv1～4 のキー）
	/// </summary>
	public enum UFOType
	{
		Lv1 = 1,
		Lv2 = 2,
		Lv3 = 3,
		Lv4 = 4,
	}

	public UFOType ufoType = UFOType.Lv1;					//< UFOの種類
	public RunSetting.Enemy enemyType = RunSetting.Enemy.UFOLv1;	//< 敵の種類
	public long score;										//< 倒した時に増えるスコア加算値
	public int firePoint;									//< 倒した時に増える成長ポイント加算値
	public float hoppingForce = 25.5f;						//< 倒した時にプレイヤーが飛ぶ力の強さ
	public string defaultAnimeName = string.Empty;			//< 初期アニメ名
	public string deadAnimeName = string.Empty;				//< 倒された時のアニメ名
	public GameObject smogEffectPrefabs;					//< 煙エフェクトのプレハブ
	public Vector3 smogEffectPosition;						//< 煙エフェクトの位置

	/// <summary>
	/// UFOのアニメーション制御
	/// </summary>
	protected class AnimeController
	{
		private Animator animator;
		private EventUFOBaseController owner;

		public AnimeController(Animator animator, EventUFOBaseController owner)
		{
			this.animator = animator;
			this.owner = owner;
		}

		public void Active()
		{
			animator.enabled = true;
			// Reads the owner's defaultAnimeName at call time, so a name changed after
			// construction still takes effect.
			animator.Play(owner.defaultAnimeName);
		}

		public void Inactive()
		{
			// Only disables the Animator; a later Active re-enables it and restarts the default
			// animation.
			animator.enabled = false;
		}

		public void StartDead()
		{
			animator.Play(owner.deadAnimeName);
		}
	}

	private AnimeController animeController__;

	/// <summary>
	/// Animator が無ければ null
	/// </summary>
	protected AnimeController animeController
	{
		get
		{
			// Retries the lookup on every access until an Animator is found, and keeps the wrapper
			// from then on.
			if (animeController__ == null)
			{
				Animator animator = GetComponentInChildren<Animator>();
				if (animator != null)
				{
					animeController__ = new AnimeController(animator, this);
				}
			}
			return animeController__;
		}
	}

	/// <summary>
	/// カメラが無ければ null
	/// </summary>
	protected Transform cameraTransform
	{
		get
		{
			// Looked up again on every access rather than cached.
			if (RefCache.Contains("CameraController"))
			{
				return RefCache.Get<CameraController>("CameraController").transform;
			}
			return null;
		}
	}

	protected abstract void UpdateImpl();

	/// <summary>
	/// ランの設定があればスコア加算値を置き換える
	/// </summary>
	protected void ApplyAddScoreFromRunSettings()
	{
		// Without an entry for enemyType, the inspector value stays.
		if (!RunParameter.instance.addScore.ContainsKey(enemyType))
		{
			return;
		}
		score = RunParameter.instance.addScore[enemyType];
	}

	/// <summary>
	/// ランの設定があれば成長ポイント加算値を置き換える
	/// </summary>
	protected void ApplyAddFirePointFromRunSettings()
	{
		// Same rule as for score: a missing entry keeps the inspector value.
		if (!RunParameter.instance.addFirePoint.ContainsKey(enemyType))
		{
			return;
		}
		firePoint = RunParameter.instance.addFirePoint[enemyType];
	}

	/// <summary>
	/// 煙を1つ出す
	/// </summary>
	protected void EmitSmog()
	{
		if (smogEffectPrefabs == null)
		{
			return;
		}
		// The smoke comes from the prefab's pool and sits at the UFO position plus the offset. For
		// example, a UFO at (10, 5, 0) with offset (0, -1, 0) puts it at (10, 4, 0).
		var poolObject = PoolContainer.GetPool(smogEffectPrefabs).AllocateInstance();
		poolObject.transform.position = transform.position + smogEffectPosition;
	}

	/// <summary>
	/// 倒した時のプレイヤー側の効果
	/// ダッシュ中は体当たり、それ以外は踏んで跳ねる。
	/// </summary>
	protected void ApplyEffectDefeat(PlayerController player)
	{
		// A dashing player gets only the tackle sound and no hop; otherwise the player is asked to
		// hop with hoppingForce.
		if (player.isDashMode)
		{
			AudioPlayer.PlaySE("Tackle");
		}
		else
		{
			player.Hop(hoppingForce);
		}
	}
}
