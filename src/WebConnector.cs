using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// WEBサーバと直接通信する唯一のコンポーネント
/// ※原則として外部からこのコンポーネントを直接操作しないようプロジェクトの設計を行っている
/// 
/// 通信に３つの方法
/// ・WWW
/// ・WebRequest
/// ・WebClient
/// 
/// リクエストに使用するのは最もスタンダードなWWWとした。
/// WEB-APIリクエストという性質上、最低限のGET・POST処理が揃っていればいいため、他の通信方法を取る必要がないため
/// </summary>
public class WebConnector : MonoBehaviour
{
	#region property
	// リクエスト終了の取得
	public bool finished { get; private set; }
	// エラーの取得
	public bool error { get; private set; }
	// 結果の取得
	public string result { get; private set; }
	#endregion
	
	/// <summary>
	/// Measured against realtimeSinceStartup, so changes to Time.timeScale do not stretch it.
	/// </summary>
	float timeoutSecond = 60f;

	// WEB通信専用オブジェクトを生成する
	public static WebConnector CreateInstance()
	{
		var obj = new GameObject("WebConnector");
		return obj.AddComponent<WebConnector>();
	}
	
	// GET通信を行う
	public void GET(string url)
	{
		// Reset before starting, so a caller polling finished does not see a previous result.
		finished = false;
		error = false;
		result = null;

		StartCoroutine(Connect(url));
	}

	// POST通信を行う
	public void POST(string url, Dictionary<string, string> form)
	{
		finished = false;
		error = false;
		result = null;

		StartCoroutine(Connect(url, form));
	}

	IEnumerator Connect(string url)
	{
		yield return Connect(url, null);
	}

	// WEB通信を行う
	IEnumerator Connect(string url, Dictionary<string, string> form)
	{
        using (new ObjectDisposer(this.gameObject))
        {
            using (var www = CreateConnect(url, form))
            {
                // Returns either when the response is done or after timeoutSecond has passed;
                // isDone tells the two cases apart.
                yield return StartCoroutine(ResponceCheckForTimeOutWWW(www));

                if (www.isDone)
                {
                    // On failure, result holds the WWW error text, not the response body.
                    error = (www.error != null);
                    result = !error ? www.text : www.error;
                }
                else
                {
                    // timeout
                    error = true;
                    result = "Connection TimeOut";
                }

                // Set last because callers poll finished and then read error and result, so both
                // must already be in place.
                finished = true;
            }
        }
	}

	/// <summary>
	/// レスポンスのTimeoutを確認する
	/// </summary>
	/// <returns>
	/// The responce check for timeout www.
	/// </returns>
	/// <param name='www'>
	/// Www.
	/// </param>
	IEnumerator ResponceCheckForTimeOutWWW(WWW www)
	{
		// set time limit for timeout
		var timelimit = Time.realtimeSinceStartup + timeoutSecond;
		while(www.isDone == false && timelimit > Time.realtimeSinceStartup)
		{
			// yeilding WWW by itself means waiting for straight until it's done.
			// So WWW could finish before timeout.
			yield return null;
		}
	}
	
	/// <summary>
	/// 送信方法によって、使用するWEB通信クラスの生成を行う
	/// </summary>
	/// <param name='url'>
	/// URL
	/// </param>
	/// <param name='form'>
	/// 送信データ
	/// </param>
	/// <returns>
	/// The connect.
	/// </returns>
	WWW CreateConnect(string url, Dictionary<string, string> form)
	{
		// A null form means GET; an empty dictionary still sends a POST.
		return form != null ? ConnectPOST(url, form) : ConnectGET(url);
	}

	/// <summary>
    /// GET通信を行う
    /// </summary>
    /// <param name='url'>
    /// 送信先pURL
    /// </param>
    WWW ConnectGET(string url)
	{
		return new WWW(url);
	}

	/// <summary>
    /// POST通信を行う
    /// </summary>
    /// <param name='url'>
    /// URL
    /// </param>
    /// <param name='form'>
    /// 送信データ
    /// </param>
    WWW ConnectPOST(string url, Dictionary<string, string> form)
	{
		var formData = new WWWForm();
		
		foreach(KeyValuePair<string,string> x in form){
			formData.AddField(x.Key, x.Value);
		}
		
		return new WWW(url ,formData);
	}
}
