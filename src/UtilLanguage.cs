/*
 * Builds localized text for purchase results: a fixed success title and body, a failure message
 * looked up from a numeric text key with a cancellation fallback, and a request-failure message
 * carrying an error code.
 */
using System;
using System.Collections.Generic;

public class UtilLanguage
{
    private static string GetTextFromString(string message)
    {
        // An empty message yields empty text. Non-numeric text makes Int32.Parse throw
        // FormatException, and zero or negative numbers also yield empty text.
        if (message ==  string.Empty || 0 == message.Length)
        {
            return string.Empty;
        }

        var messageValue = Int32.Parse(message);
        if (0 < messageValue)
        {
            return GameData.language.GetText((Language.TextKey)Int32.Parse(message));
        }

        return string.Empty;
    }

    public static Dictionary<string, string> GetTextPurchaseSucceed()
    {
        Dictionary<string, string> returnString = new Dictionary<string, string>();
        
        returnString.Add("title", L10n.Get("購入完了"));
        returnString.Add("body", L10n.Get("きんのたまの購入が完了しました。ありがとうございます。"));
        
        return returnString;
    }

    public static string GetTextPurchaseFailed(string message)
    {
        string text = GetTextFromString(message);
        if (text != string.Empty)
        {
            return text;
        }
        
        return L10n.Get("購入手続きがキャンセルされました");
    }

    public static string GetTextPurchaseRequestFailed(string apiFailedCode)
    {
        return string.Format("{0}\n{1}{2}", L10n.Get("受け取りに失敗しました"), L10n.Get("エラーコード："), apiFailedCode);
    }
}
