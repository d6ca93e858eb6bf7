/*
 * Generic list that tracks the live scripts of one kind. Add, Remove and Clear only change the
 * list. ClearEnemies walks backward, nulls each slot, runs the subclass hook on each non-null
 * script, then empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class EnemyContainerBase<T> where T : MonoBehaviour
{
    private List<T> container = new List<T>(capacity: 64);

    public void Add(T script)
    {
        container.Add(script);
    }

    public void Remove(T script)
    {
        container.Remove(script);
    }

    public void Clear()
    {
        container.Clear();
    }

    public void ClearEnemies()
    {
        // 敵を消しまくる前に onDisableする
        for (int i = container.Count - 1; i >= 0; --i)
        {
            T script = container[i];
            container[i] = null;    // 参照を消して循環参照を起こすのを防ぐ
            if (script != null)
            {
                OnDisableImplements(script);
            }
        }
        container.Clear();
    }

    protected virtual void OnDisableImplements(T script)
    {
    }
}
