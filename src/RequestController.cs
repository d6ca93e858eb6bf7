/*
 * Each API call gets its own GameObject, which encrypts the request parameters, posts them through
 * WebConnector, then decrypts and parses the reply. On failure it opens an error dialog, which can
 * retry or return to the title scene. After a Create overload, a caller runs SendRequest as a
 * coroutine, which repeats TryRequest until it yields true, and then reads finished, error, result
 * and apiResult. A static flag shared by all instances makes a request started while another is in
 * flight fail with Exit and "501". The ownsApiRequest field lets only the instance that set the
 * flag clear it through ReleaseApiRequest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using Conversion;

/// <summary>
/// リクエストを担当するクラス
/// 主にオブジェクト生成
/// エラー時のダイアログ生成が含まれる
/// </summary>
public class RequestController : MonoBehaviour
{
    // リクエストを完了したかの取得
    public bool finished;
    // エラーであるかの取得
    public bool error { get; private set; }
    // 結果の取得
    public string result { get; private set; }
    // 失敗時にエラーダイアログを開く場所
    public GameObject errorDialogParent;
    // エラーの種類（サービス用）
    public RequestError.Type errorType;
    // エラーの種類（失敗用）
    public Api.FailedCode apiFailedCode;
    // エラーコード
    public string errorCode;
    // 結果（Unityのオブジェクト形式）
    public Dictionary<string, object> apiResult = new Dictionary<string, object>();
    // HTTPリクエスト失敗時のダイアログを開く可否
    public bool openErrorDialogHttp = true;
    // APIリクエスト失敗時のダイアログを開く可否
    public bool openErrorDialogApi = true;

    // 使用するAPIオブジェクト
    Api.ApiBase api;
    // リクエストのURL
    string sendUrl;
    // リクエストのパラメータ
    Dictionary<string, string> sendParams;

    // リクエスト実行フラグ　（重複発行の制御用）
    private static bool aliveApiRequest = false;
    // このインスタンスが重複制御フラグを立てたか
    private bool ownsApiRequest = false;

    /// <summary>
    /// OnClickRetry sets this, and TryRequest retries only while it is set and finished is still
    /// false; retryCount counts retries taken.
    /// </summary>
    bool retryFlg = false;
	int retryCount = 0;

    /// <summary>
    /// True while an error dialog is open; TryRequest polls it each frame, and the retry button or
    /// a no-dialog path clears it.
    /// </summary>
    bool enableDialog = false;

    // リクエストのコントローラを生成する
    static RequestController MakeRequestController()
    {
        // Coroutines need a live MonoBehaviour, so each controller gets a fresh GameObject of its
        // own.
        var obj = new GameObject("RequestController");
        return obj.AddComponent<RequestController>();
    }
	
    // API単位＆データ無しでコントローラを生成する
    public static RequestController Create(Api.RequestApi apiKey)
    {
        var controller = MakeRequestController();

        Api.ApiBase api = Api.Factory(apiKey);
        controller.api = api;
        return controller;
    }
	
	/// <summary>
    /// API単位コントローラを生成する
    /// </summary>
    /// <param name='apiKey'>API</param>
    /// <param name='data'>リクエストパラメータ</param>
    public static RequestController Create(Api.RequestApi apiKey, Dictionary<string, string> data)
    {
        var controller = Create(apiKey);
        // With null data, the api keeps whatever parameters Factory gave it.
        if (data != null)
        {
            controller.api.SetHash(data);
        }
        return controller;
    }
    // API単位コントローラを生成する
    public static RequestController Create(Api.RequestApi apiKey, Dictionary<string, object> data)
    {
        var controller = Create(apiKey);
        if (data != null)
        {
            controller.api.SetHash(data);
        }
        return controller;
    }

    /// <summary>
    /// エラーハンドリングなしで単発でのAPI実行を行う
    /// </summary>
    /// <param name="apiKey">API</param>
    /// <param name="data">リクエストパラメータ</param>
    public static void SendOnly(Api.RequestApi apiKey, Dictionary<string, object> data)
    {
        // Fires the request and never reads the reply: no controller, no duplicate flag, no
        // indicator and no error handling.
        var api = Api.Factory(apiKey);
        if (data != null)
        {
            api.SetHash(data);
        }
        var connector = WebConnector.CreateInstance();
        connector.POST(api.SendUrl(), MakeSendParam(api.SendParams())); 
    }


    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        // Error starts true, so a controller whose request never completes reads as failed.
        error = true;
        result = null;
        finished = false;
    }

    /// <summary>
    /// OnDestroy
    /// </summary>
    void OnDestroy()
    {
        // 重複制御フラグを立てたまま破棄されたら解除する
        ReleaseApiRequest();
        if (sendParams != null)
        {
            sendParams.Clear();
        }
        errorDialogParent = null;
        sendParams = null;
        apiResult = null;
        result = null;
        errorCode = null;
        sendUrl = null;
    }

    /// <summary>
    /// インスタンスに暗号化したリクエストパラメータを記憶する
    /// </summary>
    void SetRequestParameter()
    {
        // Request calls this on every attempt, so each retry sends a fresh random IV and a new
        // ciphertext.
        sendUrl = api.SendUrl();
        sendParams = MakeSendParam(api.SendParams());
    }

    /// <summary>
    /// 実際のリクエストを行う
    /// </summary>
    /// <returns>
    /// The try request.
    /// </returns>
    IEnumerator TryRequest()
    {
        // The final value yielded is a bool for SendRequest: true stops, false retries. For
        // example, a network error with a dialog followed by Retry leaves retryFlg true and
        // finished false, so this yields false; Finish leaves retryFlg false, so it yields true. A
        // duplicate request skips Request entirely and goes straight to the dialog handling.
        if (aliveApiRequest)
        {   
            error = true;
            errorType = RequestError.Type.Exit;
            errorCode = "501";
        }
        else
        {
            aliveApiRequest = true;
            ownsApiRequest = true;
            StartIndicator();
            yield return StartCoroutine(Request());
            StopIndicator();
        }


        // A success makes true the last Current value, which ends SendRequest's loop.
        if (error == false)
        {
            yield return true;
            yield break;
        }

        if (NeedErrorDialog())
        {
            OpenErrorDailog();
            // After a short pause, waits frame by frame until a dialog button clears enableDialog.
            yield return new WaitForSeconds(0.5f);

            while (enableDialog)
            {
                yield return null;
            }
        }
        
        // OpenErrorDailog sets finished when it shows no dialog, which rules out a retry in that
        // case.
        bool retry = (!finished && retryFlg);
        if (retry)
        {
            yield return new WaitForSeconds(0.5f);
            retryCount++;
            retryFlg = false;
            // Without this, the next attempt would find the flag still set by this same instance
            // and fail with "501".
            ReleaseApiRequest();
        }
		
        yield return !retry;
    }

    /// <summary>
    /// リクエストを行う
    /// </summary>
    public IEnumerator SendRequest()
    {
        // Steps TryRequest by hand so its waits pass through to Unity while its last Current can
        // be read as the retry decision.
        using (new ObjectDisposer(this.gameObject))
        {
            IEnumerator agent;
            do
            {
                agent = null;
                agent = TryRequest();
                while (agent.MoveNext())
                {
                    yield return agent.Current;
                }
            }
            while (!(bool)agent.Current);

            agent = null;
            // Releases the duplicate flag once no retry is pending, then marks the controller done
            // for callers polling finished.
            ReleaseApiRequest();
            finished = true;
        }
    }

    /// <summary>
    /// このインスタンスが立てた重複制御フラグだけを下ろす
    /// </summary>
    void ReleaseApiRequest()
    {
        // A controller that failed with "501" never owned the flag, so it cannot clear the flag
        // held by the request in flight.
        if (ownsApiRequest)
        {
            aliveApiRequest = false;
            ownsApiRequest = false;
        }
    }

    /// <summary>
    /// エラーダイアログを出力するかを返す
    /// </summary>
    /// <returns>
    /// The error dialog.
    /// </returns>
    bool NeedErrorDialog()
    {
        // For API failures, errorCode holds the server's numeric failed value; the five listed
        // codes show a dialog even when openErrorDialogApi is false. TimeOut and Exit follow
        // openErrorDialogHttp.
        if (errorType == RequestError.Type.ApiFailed)
        {
            switch ((Api.FailedCode)int.Parse(errorCode))
            {
                case Api.FailedCode.AppVersionUp:
                case Api.FailedCode.MasterVersionUp:
                case Api.FailedCode.ServerMaintenacne:
                case Api.FailedCode.ApiDataMigrationError:
                case Api.FailedCode.AccountBanned:
                    return true;
                default:
                    return openErrorDialogApi;
            }
           
        }
        else
        {
            return openErrorDialogHttp;
        }
    }

    /// <summary>
    /// 通信リクエストを行う
    /// </summary>
    IEnumerator Request()
    {
        var connector = WebConnector.CreateInstance();

        SetRequestParameter();
        connector.POST(sendUrl, sendParams);

        // Polled each frame; WebConnector sets finished after a response, an HTTP error or its
        // 60-second timeout.
        while (connector.finished == false)
        {
            yield return null;
        }

        // HTTP errors and timeouts both map to TimeOut with "500", and result keeps the
        // connector's error text.
        if (connector.error)
        {
            result = connector.result;
            error = true;
            errorType = RequestError.Type.TimeOut;
            errorCode = "500";
        }
        else
        {
            result = connector.result;
            try
            {
                apiResult = ResultParam(connector.result);
            
                // The decrypted JSON must carry a numeric "failed" field; NONE is the only success
                // value.
                Api.FailedCode failed = (Api.FailedCode)int.Parse(apiResult["failed"].ToString());
                switch (failed)
                {
                    case Api.FailedCode.NONE:
                        error = false;
                        break;
                    default:
                        error = true;
                        errorType = RequestError.Type.ApiFailed;
                        apiFailedCode = failed;
                        errorCode = apiResult["failed"].ToString();
                        break;
                }
            }
            catch (Exception)
            {
                error = true;
                errorType = RequestError.Type.TimeOut;
                errorCode = "500";
            }

        }
    }

    /// <summary>
    /// リクエスト用パラメータの生成
    /// </summary>
    /// <param name="postData">送信データ</param>
    /// <returns>
    /// The send param.
    /// </returns>
    static Dictionary<string, string> MakeSendParam(object postData)
    {
        // The request body has three fields: data0 is the constant "0", data1 carries the IV in
        // the clear and data2 the Base64 ciphertext of the JSON. Only the length of the configured
        // IV is used, and it must come to 32 for the 256-bit block.
        Dictionary<string, string> hashData = new Dictionary<string, string>();
        hashData["data0"] = "0";
        var iv = MakeIv(Config.Get("AES", "Iv").Length);
        hashData["data1"] = iv;
        hashData["data2"] = Encrypt(Config.Get("AES", "Key"), iv, postData);
        return hashData;
    }

    /// <summary>
    /// リクエストごとの初期化ベクトルを生成する
    /// </summary>
    /// <param name="length">文字数</param>
    static string MakeIv(int length)
    {
        // Each random byte picks one of 62 ASCII characters, so the UTF-8 byte count equals
        // length; for example, byte 200 gives 200 % 62 = 14, which is 'O'.
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        var bytes = new byte[length];
        new RNGCryptoServiceProvider().GetBytes(bytes);
        var ivChars = new char[length];
        for (int i = 0; i < length; i++)
        {
            ivChars[i] = chars[bytes[i] % chars.Length];
        }
        return new string(ivChars);
    }

    /// <summary>
    /// レスポンスらのパラメータを取得する
    /// </summary>
    /// <param name="resulText">レスポンス</param>
    /// <returns>
    /// The param.
    /// </returns>
    static Dictionary<string, object> ResultParam(string resulText)
    {
        // The response mirrors the request: a JSON object whose data1 is the IV and data2 the
        // ciphertext, decrypted with the same configured key.
        Dictionary<string, object> body = (Dictionary<string, object>)Json.Decode(resulText);

        var iv = body["data1"].ToString();
        var data = body["data2"].ToString();

        return Decrypt(Config.Get("AES", "Key"), iv, data);
    }

    /// <summary>
    /// 暗号化
    /// </summary>
    /// <param name="key">暗号鍵</param>
    /// <param name="iv">初期化ベクトル</param>
    /// <param name="data">暗号化するデータ</param>
    /// <returns>
    /// The encrypt.
    /// </returns>
    static string Encrypt(string key, string iv, object data)
    {
        string json = Json.Encode(data);
		
        return CryptAES.EncryptRJ256(key, iv, json);
    }

    /// <summary>
    /// 復号化
    /// </summary>
    /// <param name="key">暗号鍵</param>
    /// <param name="iv">初期化ベクトル</param>
    /// <param name="data">リクエストから帰ってきた暗号データ</param>
    /// <returns>
    /// The decrypt.
    /// </returns>
    static Dictionary<string , object> Decrypt(string key, string iv, string data)
    {
        string original = CryptAES.DecryptRJ256(key, iv, data);
       
        // The decrypted JSON must be an object; otherwise the cast throws, and Request catches it.
        return (Dictionary<string, object>)Json.Decode(original);
    }

    /// <summary>
    /// エラーダイアログを表示する
    /// </summary>
    public void OpenErrorDailog()
    {
        // When no dialog can be shown, code 10 still goes to the data-error handler. Every other
        // case sets finished, so TryRequest neither waits nor retries.
        if (this.error == false || errorDialogParent == null)
        {
            if (errorType == RequestError.Type.ApiFailed
                && int.Parse(errorCode) == 10)
            {
                StartCoroutine(DataErrorLoadTitle());
            }
            else
            {
                enableDialog = false;
                finished = true;
            }
            return;
        }

        // The RequestError component only carries state into Open, so its GameObject is destroyed
        // once the dialog is open.
        var errorDialog = RequestError.CreateInstance();
        var error = errorDialog.GetComponent<RequestError>();
        error.errorType = errorType;
        error.errorCode = errorCode;
        error.apiResult = apiResult;
        error.sendUrl = sendUrl;
        error.sendParams = sendParams;
        // This parse applies to every error type; "500" and "501" are not 10, so they get the
        // normal buttons.
        if (int.Parse(errorCode) == 10)
        {
            error.clickRetry = OnClickDataError;
            error.clickFinish = OnClickDataError;
        }
        else
        {
            error.clickRetry = OnClickRetry;
            error.clickFinish = OnClickFinish;
        }

        error.Open(errorDialogParent);

        Destroy(errorDialog);

        // Makes TryRequest wait until a button handler clears the flag.
        enableDialog = true;
    }

    #region error handring

    /// <summary>
    /// ダイアログの文中にあるRetryボタンを押したときにリトライできるようにする
    /// </summary>
    public void OnClickRetry()
    {
        // With finished still false, TryRequest now yields false and SendRequest starts a new
        // attempt.
        retryFlg = true;
        enableDialog = false;
    }

    /// <summary>
    /// ダイアログの文中にあるFinishボタンを押したときにScaneをロードする
    /// </summary>
    public void OnClickFinish()
    {
        // 重複フラグを解除
        retryFlg = false;
        // Clears the static flag directly, whichever instance set it, before loading the title
        // scene.
        aliveApiRequest = false;
		
        // Finishを
        SceneLoader.LoadLevel("Title");
    }

    /// <summary>
    /// ダイアログの文中にあるFinishボタンを押したときにScaneをロードする
    /// </summary>
    public void OnClickDataError()
    {
        StartCoroutine(DataErrorLoadTitle());
    }

    /// <summary>
    /// ダイアログの文中にあるFinishボタンを押したときにScaneをロードする
    /// </summary>
    IEnumerator DataErrorLoadTitle()
    {
        // Waits one frame when a scene load is already under way, then clears the stored auth code
        // and player id before loading the title scene.
        if (SceneLoader.isLoading)
        {
            yield return null;
        }

        // 重複フラグを解除
        retryFlg = false;
        aliveApiRequest = false;
		
        // 認証関連の情報を削除する
        GamePlayerPrefs.Delete(GamePlayerPrefs.CheckAuthCode);
        GamePlayerPrefs.Delete(GamePlayerPrefs.PlayerId);

        // Finishを
        SceneLoader.LoadLevel("Title");
    }

    #endregion

    #region indicator

    static void StartIndicator()
    {
        // Shows the platform's small activity indicator for the length of one request attempt.
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        Handheld.StartActivityIndicator();
    }

    static void StopIndicator()
    {
        Handheld.StopActivityIndicator();
    }
	
    #endregion

    #region property
    #endregion
}
