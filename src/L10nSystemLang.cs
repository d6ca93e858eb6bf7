/*
 * Translates a fixed set of permission prompts into the device language without any loaded data. A
 * static constructor builds a table keyed by the Japanese source text, with English and Spanish
 * text for each. The instance picks the language once, in its constructor: Spanish when the device
 * reports Spanish, otherwise English. Get looks up the key and then the chosen language, and
 * returns the key unchanged when either lookup fails. The table is ready before any use of the
 * class, so lookups work even before any L10n data is initialised.
 */
using UnityEngine;
using System.Collections.Generic;

public class L10nSystemLang {

    //--インスタンス作成--
    private static L10nSystemLang instance__;

    /// システム言語
    private SystemLanguage systemLang;

    /// コンストラクタ
    private L10nSystemLang() {
		// Every language other than Spanish is mapped to English, so a German device shows the
		// English text.
		if(Application.systemLanguage == SystemLanguage.Spanish) {
		    systemLang = SystemLanguage.Spanish;
		} else {
		    systemLang = SystemLanguage.English;
		}
    }

    /// 係数ファイルデータ
    private static Dictionary<string, Dictionary<SystemLanguage, string>> store {
        get;set;
    }

    /// <summary>
    /// Every entry carries both English and Spanish, so for any listed key the language lookup
    /// below always succeeds.
    /// </summary>
    static L10nSystemLang() {
        store = new Dictionary<string, Dictionary<SystemLanguage, string>>{
            { "連絡先へのアクセス許可が必要です", new Dictionary<SystemLanguage, string> {
                { SystemLanguage.English, "Access permission to contact information is required." },
                { SystemLanguage.Spanish, "Necesitas permitir el acceso a tus contactos." }
            } },
            { "※PUSH通知を受信するために使用します", new Dictionary<SystemLanguage, string> {
                { SystemLanguage.English, "*This is used for receiving Push notifications." },
                { SystemLanguage.Spanish, "*Se utiliza para recibir notificaciones automatizadas." },
            } },
            { "ストレージへのアクセス許可が必要です", new Dictionary<SystemLanguage, string> {
                { SystemLanguage.English, "Access permissions to storage is required." },
                { SystemLanguage.Spanish, "Necesitar permitir el acceso a los datos almacenas." },
            } },
            { "※データひきつぎを行う場合にSDカードなどの外部ストレージを使用します", new Dictionary<SystemLanguage, string> {
                { SystemLanguage.English, "*This is used for accessing external storage such as SD cards when carrying out data migration." },
                { SystemLanguage.Spanish, "*En caso de haber realizado una migración de datos, se utilizan los datos almacenados externos, como los de la tarjeta SD." },
            } },
            { "電話へのアクセス許可が必要です", new Dictionary<SystemLanguage, string> {
                { SystemLanguage.English, "Access permissions to phone is required." },
                { SystemLanguage.Spanish, "Necesitas permitir el acceso al teléfono." },
            } },
            { "※ユーザー識別を行うために使用します", new Dictionary<SystemLanguage, string> {
                { SystemLanguage.English, "*This is used for identifying user identity." },
                { SystemLanguage.Spanish, "*Se utiliza para identificar al jugador." },
            } },
            { "位置情報へのアクセス許可が必要です", new Dictionary<SystemLanguage, string> {
                { SystemLanguage.English, "Permission required to access location information." },
                { SystemLanguage.Spanish, "Necesitamos tu permiso para acceder a tus datos de ubicación." },
            } },
            { "※ユーザー同士のマッチングを行うために使用します", new Dictionary<SystemLanguage, string> {
                { SystemLanguage.English, "*This will be used for matchmaking between users." },
                { SystemLanguage.Spanish, "*Se utilizará para partidas entre usuarios." },
            } },
            { "ゲームプレイに必要な情報への\nアクセス許可が確認できませんでした\nアクセス許可をお願いします\n\nなお、下記の方法でユーザー様ご自身でも\n設定を変更することが可能です\n\n設定方法 : 設定 > アプリ > クレしんラン > 許可\n\nOKボタンを押すとアプリを終了します", new Dictionary<SystemLanguage, string> {
                { SystemLanguage.English, "Access permissions to info required for playing this game could not be confirmed.\nPlease confirm access permissions.\n\nIt is also possible to follow the following steps to change these settings yourself.\n\nHow to Set up: Settings > Apps > Shin-chan > Permissions\n\nPress OK to close application." },
                { SystemLanguage.Spanish, "No se ha podido confirmar el permiso de acceso a la información requerida para poder jugar.\nPermite el acceso.\n\nTambién puedes cambiar la configuración por ti mismo como sigue.\n\nConfiguración → Aplicaciones → Shin-chan → Permiso\n\nToca OK para cerrar la aplicación." },
            } },
        };
    }

    /// <summary>
    /// The instance is created on first access without a lock, unlike L10n, and it then keeps the
    /// language chosen at that moment.
    /// </summary>
    public static L10nSystemLang instance {
        get {
            if(instance__ == null) {
                instance__ = new L10nSystemLang();
            }
            return instance__;
        }
    }
    /// 係数を取得する
    public static string Get(string key) {
        return instance.GetImpl(key);
    }
    /// 係数を取得する
    private string GetImpl(string key) {
        // This count check is never true here, because the static constructor fills the table;
        // keys that are not in the table are caught by the next check.
        if(store.Count == 0) return key;
        if(!store.ContainsKey(key)) return key;
        // On a Spanish device, looking up the storage prompt returns its Spanish line; an unlisted
        // Japanese string comes back as is.
        return store[key].ContainsKey(systemLang) ? store[key][systemLang] : key;
    }
}
