using UnityEngine;


public class AdultItemIconController : MonoBehaviour {
	/// <summary>
	/// 経過時間
	/// </summary>
	float elapsedTime;
	/// <summary>
	/// SpriteRenderer
	/// </summary>
	SpriteRenderer spriteRenderer;
	/// <summary>
	/// 標準色
	/// </summary>
	public Color defaultColor = new Color ( 1f, 1f, 1f, 1f );
	/// <summary>
	/// 取得色
	/// </summary>
	public Color changeColor = new Color ( 1f, 1f, 1f, 0.5f );
	/// <summary>
	/// 時間間隔
	/// </summary>
	public float intervalTime = 0.5f;


	/// <summary>
	/// 開始処理
	/// </summary>
	void Start() {
		spriteRenderer = GetComponent<SpriteRenderer>();

		// 不透明度を50%へ
		spriteRenderer.color = changeColor;
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	void Update() {
		// ポーズ中は処理しない
		if ( Time.timeScale < 0 ) {
			return;
		}

		// 経過時間更新
		elapsedTime += Time.deltaTime;

		// 間隔設定
		if ( elapsedTime < intervalTime ) {
			return;
		}

		// 経過時間リセット
		elapsedTime = 0;

		// 不透明度を切替
		if ( spriteRenderer.color == changeColor ) {
			spriteRenderer.color = defaultColor;
		} else {
			spriteRenderer.color = changeColor;
		}
	}
}
