using System.Collections.Generic;
using UnityEngine;


public class AdultVoiceController : MonoBehaviour {
	/// <summary>
	/// 成人キャラが画面下からいなくなった時の発言順の初期値
	/// </summary>
	const int adultPlayVoiceIndex_initialized = 0;

	/// <summary>
	/// 成人キャラが画面下からいなくなった時に発言する順
	/// </summary>
	int adultPlayVoiceIndex;

	/// <summary>
	/// 画面へ入る成人キャラ
	/// </summary>
	List<int> adultMembersList { get; set; }

	/// <summary>
	/// Voice出力の経過時間
	/// </summary>
	float elapsedTime = 0;

	/// <summary>
	/// 次に発する音声の時間
	/// </summary>
	public float nextVoiceTime = 5.0f;

	/// <summary>
	/// 状態遷移
	/// </summary>
	StateMachine<State> stateMachine = new StateMachine<State>();

	/// <summary>
	/// 成人キャラの規定ボイスの状態
	/// </summary>
	enum State {
		Wait,
		Run,
		Finish
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	void Awake() {
		stateMachine.Add( State.Wait )
					.Add( State.Run, null, RunUpdate )
					.Add( State.Finish, null, FinishUpdate )
					.SetState( State.Wait );
		// Reset here so each new run begins speaking from the first member.
		adultPlayVoiceIndex = adultPlayVoiceIndex_initialized;
		elapsedTime = 0;
		adultMembersList = new List<int> ();
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	void Update() {
		// Time.deltaTime <= 0秒は更新しない
		if ( Time.deltaTime <= 0 ) {
			return;
		}

		stateMachine.Update();
	}

	/// <summary>
	/// 成人キャラの規定ボイス出力Run状態更新処理
	/// </summary>
	void RunUpdate() {
		elapsedTime += Time.deltaTime;
		if ( elapsedTime < nextVoiceTime ) {
			return;
		}

		elapsedTime = 0;

		// 発言後の処理
		PlayVoiceEnumeration();

		// すべてのキャラが発言したかチェック
		if( CheckAdultMembers() ) {
			stateMachine.SetState( State.Finish );
		}
	}

	/// <summary>
	/// 成人キャラの規定ボイス出力Finish状態更新処理
	/// </summary>
	void FinishUpdate() {
        // Removes only this component, not its game object.
        Destroy(this);
	}


	/// <summary>
	/// 成人キャラの発言を巡回しながら発言させる
	/// </summary>
	void PlayVoiceEnumeration() {
		int totalMemberCount = adultMembersList.Count;
		for ( int count = 0; count < totalMemberCount; count++ ) {
			// Searches the members in turn from the saved index and skips those already marked
			// done with 0. Example: 3 members, index 2, member 2 done: it checks 2, then 0, and
			// speaks member 0.
			int playVoiceIndex = ( adultPlayVoiceIndex + count ) % totalMemberCount;
			int adultID = adultMembersList [ playVoiceIndex ];
			// すでに発言しているならスルー
			if ( adultID == 0 ) {
				continue;
			}
			// 発言
			RandomPlayVoice ( adultID );
			// 次の発言者を更新
			adultPlayVoiceIndex = ( playVoiceIndex + 1 ) % totalMemberCount;
			break;
		}
	}

	/// <summary>
	/// 規定ボイス終了チェック
	/// </summary>
	/// <returns><c>true</c>, if adult members was checked, <c>false</c> otherwise.</returns>
	bool CheckAdultMembers() {
		foreach( var adultMember in adultMembersList ) {
			if ( adultMember != 0 ) {
				return false;
			}
		}
		return true;
	}



	/// <summary>
	/// 成人キャラのボイスをランダムで再生
	/// </summary>
	void RandomPlayVoice( int adultID ) {
		// Ids other than 1000, 2000 and 3000 play nothing.
		switch( adultID ) {
		case 1000:
			AudioUtil.RandomPlayVoice(AudioUtil.Words.HiroshiRun);
			break;
		case 2000:
			AudioUtil.RandomPlayVoice(AudioUtil.Words.MisaeRun);
			break;
		case 3000:
			AudioUtil.RandomPlayVoice(AudioUtil.Words.KamenRun);
			break;
		}
	}

	/// <summary>
	/// 成人キャラの規定ボイスが終わった時にボイスコントローラに送る
	/// 外部からよぶ
	/// </summary>
	public void FinishVoice( int adultID ) {
		// Restarts the interval so the next random line does not overlap this one.
		elapsedTime = 0;

		FinishAdultMember ( adultID );
		switch( adultID ) {
		case 1000:
			AudioUtil.PlaySingleVoice("hiroshi_run_1");
			break;
		case 2000:
			AudioUtil.PlaySingleVoice("misae_run_1");
			break;
		case 3000:
			AudioUtil.PlaySingleVoice("actionkamen_run_1");
			break;
		}
	}

	/// <summary>
	/// 成人キャラの規定ボイス出力を開始する
	/// </summary>
	public void RunStart() {
		// 成人キャラがいなければ終了する
		if ( adultMembersList.Count == 0 ) {
			AllAdultMemberFinish();
		}
		stateMachine.SetState( State.Run );
	}

	/// <summary>
	/// すべての成人キャラが規定ボイスを終えたときに呼ぶ
	/// </summary>
	public void AllAdultMemberFinish() {
		stateMachine.SetState( State.Finish );
	}

	/// <summary>
	/// 成人キャラを追加する
	/// </summary>
	/// <param name="adultID">Adult identifier.</param>
	public void SetAdultMenber( int adultID ) {
		adultMembersList.Add( adultID );
	}

	/// <summary>
	/// 成人キャラの規定ボイス終了
	/// </summary>
	/// <param name="adultID">Adult identifier.</param>
	public void FinishAdultMember( int adultID ) {
		for ( int i = 0; i < adultMembersList.Count; i++ ) {
			// Only the first matching entry is cleared; a duplicated id needs one call per entry.
			if ( adultMembersList[ i ] == adultID ) {
				adultMembersList[ i ] = 0;
				break;
			}
		}
	}
}
