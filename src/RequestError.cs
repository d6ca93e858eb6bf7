/*
 * Turns a request's error state into an on-screen dialog. The caller fills the public fields, then
 * calls Open. The path comes from dialogPath, which chooses a prefab from errorType and, for API
 * failures, from the numeric errorCode. GetDialog opens that prefab and returns its body child.
 * Open then copies the request data and both button callbacks onto the body's ErrorBase, calls
 * View and moves the dialog to the NGUIPanel layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エラーダイアログの操作を行うクラス
/// 通信エラーとサービス上のエラーを取り扱う
/// </summary>
public class RequestError : MonoBehaviour
{
    /// <summary>
    /// RequestController pairs TimeOut with "500", Exit with "501" and ApiFailed with the server's
    /// failed code.
    /// </summary>
    public enum Type
    {
        TimeOut = 1,        // 通信時のタイムアウト
        Exit = 2,           // サーバ通信が重複しているため、このリクエストをスキップする
        ApiFailed = 3       // APIリクエストの結果エラー
    }

    /// <summary>
    /// These are passed unchanged to the dialog script, which invokes them from its buttons.
    /// </summary>
    public ClickRetry clickRetry;
    public ClickFinish clickFinish;

    public Type errorType;
    public string errorCode;
    public string sendUrl;
    public Dictionary<string, string> sendParams;
    public Dictionary<string, object> apiResult;

    public int layerNo = 13;

    public static GameObject CreateInstance()
    {
        var obj = new GameObject("RequestError");
        obj.AddComponent<RequestError>();
        return obj;
    }


    public GameObject Open(GameObject parentObject)
    {
        var dialog = GetDialog(parentObject);

        var script = dialog.GetComponent<ErrorBase>();
        script.apiResult = apiResult;
        script.sendUrl = sendUrl;
        script.sendParams = sendParams;
        script.clickRetry = clickRetry;
        script.clickFinish = clickFinish;
        script.errorCode = errorCode;

        script.View();

        Util.ChangeLayersRecursively(dialog.transform, "NGUIPanel");
        return dialog;
    }

    string dialogPath()
    {
        switch (errorType)
        {
            case Type.TimeOut:
                return "Error/TimeOut";
            case Type.ApiFailed:
                // errorCode must parse as an integer here; for example, an AppOverDate code
                // chooses Common/DialogNormal, and GetDialog then adds an AppOverDate component.
                switch ((Api.FailedCode)int.Parse(errorCode))
                {
                    case Api.FailedCode.ServerMaintenacne:
                        return "Error/Api/Maintenance";
                    case Api.FailedCode.AppVersionUp:
                        return "Error/Api/VersionUp";
                    case Api.FailedCode.MasterVersionUp:
                        return "Error/Api/MasterVersionUp";
                    case Api.FailedCode.AccountBanned:
                        return "Error/Api/AccountBanned";
                    case Api.FailedCode.ApiDataMigrationError:
                        return "Error/Exit";
                    case Api.FailedCode.AppOverDate:
                        return "Common/DialogNormal";
                    default:
                        return "Error/ApiFailed";
                }
            // Duplicate requests, unknown types and ApiDataMigrationError all share the Error/Exit
            // dialog.
            case Type.Exit:
            default:
                return "Error/Exit";
        }
    }

    GameObject GetDialog(GameObject parentObject)
    {
        var dialog = DialogController.Open(parentObject, dialogPath(), false);
        var body = dialog.transform.FindChild(DialogBase.childName).gameObject;

        // ステータスコードの処理
        switch ((Api.FailedCode)int.Parse(errorCode))
        {
            case Api.FailedCode.AppOverDate:
                body.AddComponent<AppOverDate>();
                break;
        }


        return body;
    }


}
