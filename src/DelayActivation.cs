/*
 * Turns on child ObjectSpawner objects bit by bit as the camera nears them. OnEnable registers an
 * update callback with UpdateProxy. The first callback collects every child spawner, inactive ones
 * included, and sorts them by world x. Each later callback activates up to eight inactive spawners
 * in x order, stops at the first one more than 28 units ahead of the camera, and unregisters once
 * all have been passed. OnDisable unregisters and deactivates any active spawners, and OnEnable
 * resets the index so the scan starts again from the nearest.
 */
using System.Linq;
using UnityEngine;

public class DelayActivation : MonoBehaviourExtends
{
    ObjectSpawner[] spawners;
    int index;

    /// <summary>
    /// Null when no camera controller is registered. In that case every spawner counts as far and
    /// nothing is activated.
    /// </summary>
    static Transform cameraTransform { get { return RefCache.Contains("CameraController") ? RefCache.Get<CameraController>("CameraController").transform : null; } }

    void OnEnable()
    {
        index = 0;
        UpdateProxy.Add(UpdateImpl);
    }

    void OnDisable()
    {
        UpdateProxy.Remove(UpdateImpl);

        if (spawners == null) {
            return;
        }
        foreach (var spawner in spawners)
        {
            if (spawner.gameObject == null) {
                continue;
            }
            if (spawner.gameObject.activeSelf == false) {
                continue;
            }

            spawner.gameObject.SetActive(false);
        }
    }

    void UpdateImpl()
    {
        if (spawners == null)
        {
            // x 座標でソートしておく
            spawners = GetComponentsInChildren<ObjectSpawner>(true);
            System.Array.Sort(spawners, (ObjectSpawner lhs, ObjectSpawner rhs) =>
            {
                if (lhs.transform.position.x < rhs.transform.position.x)
                {
                    return -1;
                }
                if (lhs.transform.position.x > rhs.transform.position.x)
                {
                    return 1;
                }
                return 0;
            });
        }

        var count = 0;
        // The index persists across frames, so the next frame resumes where this one stopped.
        // Spawners that are already active are skipped and do not count toward the eight.
        for ( ; index < spawners.Length; ++index)
        {
            // At most eight activations happen per frame, so twenty near spawners take three
            // frames: 8, 8, then 4.
            if (count >= 8) {
                return;
            }

            var spawner = spawners[index];
            if (IsFarFromCamera(spawner))
            {
                // カメラから離れていたら処理終了
                return;
            }
            if (spawner.gameObject == null) {
                return;
            }
            if (spawner.gameObject.activeSelf) {
                continue;
            }

            spawner.gameObject.SetActive(true);
            ++count;
        }

        // 索敵が終わったらイベントから外す
        UpdateProxy.Remove(UpdateImpl);
    }

    bool IsFarFromCamera(ObjectSpawner spawner)
    {
        if (cameraTransform == null)
        {
            return true;
        }
        if (spawner == null)
        {
            return true;
        }
        if (spawner.transform == null)
        {
            return true;
        }

        // Only distance ahead is measured. Spawners behind the camera give a negative value and
        // count as near.
        return spawner.transform.position.x - cameraTransform.position.x > 28f;
    }
}
