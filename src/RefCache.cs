using System.Collections.Generic;

/// <summary>
/// インスタンスをキャッシュするクラス
/// </summary>
public class RefCache
{
    /// <summary>
    /// シングルトン
    /// </summary>
    private static volatile RefCache instance__;

    /// <summary>
    /// 参照オブジェクト格納変数
    /// </summary>
    private static Dictionary<string, object> store { get; set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    private RefCache()
    {
        // The store is static but created here, so it exists only after the first access to
        // instance; every public method goes through instance first.
        store = new Dictionary<string, object>();
    }

    /// <summary>
    /// ロック用オブジェクト
    /// </summary>
    private static object syncRoot__ = new object();

    /// <summary>
    /// 自身のインスタンスを保存する変数
    /// </summary>
    private static RefCache instance
    {
        get
        {
            if (instance__ == null)
            {
                lock (syncRoot__)
                {
                    // Re-checked inside the lock so two threads that both passed the outer null
                    // test still create only one instance.
                    instance__ = instance__ ?? new RefCache();
                }
            }

            return instance__;
        }
    }

    /// <summary>
    /// 参照オブジェクトを保存
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="target">Target.</param>
    public static void Set(string key, object target)
    {
        instance.SetImpl(key, target);
    }

    /// <summary>
    /// 参照オブジェクトを取得
    /// </summary>
    /// <returns>The impl.</returns>
    /// <param name="key">Key.</param>
    public static T Get<T>(string key) where T : class
    {
        // Returns null both when the key is absent and when the stored object is not a T.
        return instance.GetImpl(key) as T;
    }

    /// <summary>
    /// 参照オブジェクトの存在チェック
    /// </summary>
    /// <param name="key">Key.</param>
    public static bool Contains(string key)
    {
        return instance.ContainsImpl(key);
    }

    /// <summary>
    /// 参照オブジェクトの削除
    /// </summary>
    /// <returns>true:（正常）・false:（異常）</returns>
    /// <param name="key">Key.</param>
    public static bool Remove(string key)
    {
        return instance.RemoveImpl(key);
    }

    /// <summary>
    /// 自身の参照オブジェクトを全削除
    /// </summary>
    public static void Clear()
    {
        instance.ClearImpl();
    }

    /// <summary>
    /// 参照オブジェクトを保存実装部
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="target">Target.</param>
    private void SetImpl(string key, object target)
    {
        // A null target is ignored and any entry under the key stays, so Set(key, null) never
        // removes; use Remove for that.
        if (target != null)
        {
            // An existing key is overwritten, and a null key throws from Dictionary.
            store[key] = target;
        }
    }

    /// <summary>
    /// 参照オブジェクトを取得実装部
    /// </summary>
    /// <returns>The impl.</returns>
    /// <param name="key">Key.</param>
    private object GetImpl(string key)
    {
        // An absent key gives null instead of throwing KeyNotFoundException.
        return (ContainsImpl(key)) ? (store[key]) : null;
    }

    /// <summary>
    /// 参照オブジェクトの存在チェック実装部
    /// </summary>
    /// <param name="key">Key.</param>
    private bool ContainsImpl(string key)
    {
        return store.ContainsKey(key);
    }

    /// <summary>
    /// 参照オブジェクトの削除実装部
    /// </summary>
    /// <returns>true:（正常）・false:（異常）</returns>
    /// <param name="key">Key.</param>
    private bool RemoveImpl(string key)
    {
        // Returns false when the key was not present.
        return store.Remove(key);
    }

    /// <summary>
    /// 自身の参照オブジェクトを全削除
    /// </summary>
    private void ClearImpl()
    {
        store.Clear();
    }

}
