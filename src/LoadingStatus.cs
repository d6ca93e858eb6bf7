/*
 * Shows login progress text on a child UILabel, with dots that grow every 20 frames.
 * UpdateProgress sets a step number and flags a redraw. Update redraws the translated step text
 * once the flag is set, then appends a dot at 20, 40 and 60 frames, and on the fourth tick flags a
 * redraw that clears the dots. Start must find the child named "Label" before Update uses
 * labelText.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * ロード中テキスト処理
 */
public class LoadingStatus : MonoBehaviour {

	/**
	 * ログイン進行度
	 */
	private int loginProgress;

	/**
	 * 表示を変更するかどうか
	 */
	private bool viewChange;

	/**
	 * 表示テキスト
	 */
	private string viewText;

	/**
	 * ログインの状態
	 */
	protected Dictionary<int, string> status = new Dictionary<int, string>{
		{ 0, string.Empty },
		{ 1, "ログイン準備中" },
		{ 2, "ユーザデータ確認中" },
		{ 3, "ゲームデータ確認中" },
		{ 4, "更新確認中" },
		{ 5, "ゲーム開始準備中" },
		{ 6, "データチェック中" },
	};

	/**
	 * ロード中テキスト表示位置
	 */
	protected void DisplayBoxTransform ()
	{
		// The box is placed 180 units below its parent's origin on every start.
		this.gameObject.transform.localPosition = new Vector3(0, -180, 0);
	}

	/**
	 * 初期処理
	 */
	void Start () {

		this.loginProgress = 0;
		this.viewChange = true;

		// FindChild returns null when there is no child named "Label", and the GetComponent call
		// then throws.
		this.labelText = this.gameObject.transform.FindChild("Label").GetComponent<UILabel>();
		this.DisplayBoxTransform();
	}

	/**
	 * 変数の状態によってテキストを更新
	 */
	void Update () {

		if(this.viewChange) {
			this.Display();
			this.viewChange = false;
		}

		// 点の更新
		if(++this.cnt >= 20) {
			// Together with the increment counter, this gives an 80-frame cycle: the increment
			// reaches 1, 2 and 3 with a dot each time, and at 4 it resets and forces a redraw.
			this.cnt = 0;
			if(++this.increment > 3) {
				this.increment = 0;
				this.viewChange = true;
			} else {
				// At progress 0 the label stays empty, because no dots are added.
				if(this.loginProgress != 0) {
					this.labelText.text += ".";
				}
			}
		}
	}


	/**
	 * テキスト更新
	 */
	private void Display ()
	{
        // A step past the table is pulled back by only one, so a progress of 7 shows step 6.
        if( status.ContainsKey(this.loginProgress)==false ){
            this.loginProgress = this.loginProgress-1;
        }

        // Step 0 shows nothing. Other steps pass the Japanese text through L10n, which returns
        // that text unchanged when no translation is loaded.
        labelText.text = this.loginProgress == 0 ? string.Empty : L10n.Get(status[this.loginProgress]);
	}

	/// カウンター
	private int cnt;
	/// 1カウント毎進捗値
	private int increment;

	/**
	 * 表示を更新する
	 */
	public void UpdateProgress(int progress) {
		// The new text appears on the next Update, not immediately.
		this.loginProgress = progress;
		this.viewChange = true;
	}

	/// ラベルテキスト
	private UILabel labelText;
}
