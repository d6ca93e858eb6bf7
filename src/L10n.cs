/*
 * Looks up translated text in a table loaded at run time. Keys that are absent come back
 * unchanged. Static methods forward to a lazily created instance whose constructor creates the
 * shared store, so Initialize must run before lookups return translations.
 */
using UnityEngine;
using System.Collections.Generic;

public class L10n {

    //--インスタンス作成--
    private static volatile L10n instance__;

    private static object syncRoot__ = new System.Object();

    /// <summary>
    /// Double-checked locking, with a volatile field, makes concurrent first calls share one
    /// instance.
    /// </summary>
    public static L10n instance {
        get {
            if(instance__ == null) {
                lock(syncRoot__) {
                    if (instance__ == null) {
                        instance__ = new L10n();
                    }
                }
            }
            return instance__;
        }
    }
    //--コンストラクタ--
    private L10n() {
        store = new Dictionary<string, string>();
    }
    // 係数ファイルデータ
    private static Dictionary<string, string> store { get;set; }
    /// 係数ファイルデータを初期化する
    public static void Initialize(Dictionary<string, object> dictionary) {
        instance.InitializeImpl(dictionary);
    }
    /// 係数を取得する
    public static string Get(string key) {
        return instance.GetImpl(key);
    }
    /// 文字列をフォーマットする
    public static string Format(string format, params object[] args) {
        return instance.FormatImpl(format, args);
    }
    /// 係数ファイルデータを初期化する
    private void InitializeImpl(Dictionary<string, object> dictionary) {
        // Clearing first means each Initialize replaces the table rather than merging into it. A
        // null value in the dictionary makes ToString throw partway through.
        store.Clear();
        foreach(KeyValuePair<string, object> record in dictionary) {
            store[record.Key] = record.Value.ToString();
        }
    }
    /// 係数を取得する
    private string GetImpl(string key) {
        // Before Initialize, or after it is given an empty dictionary, every key comes back
        // unchanged.
        if(store.Count == 0) return key;
        return store.ContainsKey(key) ? store[key] : key;
    }
    /// 文字列をフォーマットする
    private string FormatImpl(string format, object[] args) {
        // The format string itself is looked up first. For example, with no entry for "{0} pts",
        // Format("{0} pts", 5) returns "5 pts".
        return string.Format(instance.GetImpl(format), args);
    }
}
