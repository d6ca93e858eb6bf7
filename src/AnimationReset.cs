using UnityEngine;

/// <summary>
/// アニメーションのリセット処理をするだけのクラス(仮実装)
/// </summary>
public class AnimationReset : MonoBehaviour
{
    /// <summary>
    /// アニメーション名
    /// </summary>
    public string animeName = string.Empty;

    /// <summary>
    /// アニメーション
    /// </summary>
    private Animator anime;

    /// <summary>
    /// 初期化済みかどうか
    /// </summary>
    private bool initialized = false;

    /// <summary>
    /// 有効になった時の処理
    /// </summary>
    private void OnEnable()
    {
        // Clearing the flag on enable makes the next Update replay the animation from its start
        // each time the object is shown.
        initialized = false;
    }

    /// <summary>
    /// 無効になった時の処理
    /// </summary>
    private void OnDisable()
    {
        initialized = false;
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    private void Awake()
    {
        anime = GetComponent<Animator>();
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
        if(initialized)
            return;

        // Played on the first Update, not in OnEnable, so the Animator is ready before Play is
        // called.
        anime.Play(animeName);
        initialized = true;
    }
}
