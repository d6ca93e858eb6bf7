/*
 * Swaps the sprites of every Ground-tagged object for run-specific ground sprites, skipping that
 * swap when the tutorial flag is set. Awake adds DelayActivation to the GroupData child and caches
 * its Exiter child; the swap runs from Update, which calls InnerAwake each frame until it sets
 * innerAwaked, then disables the component so Update stops.
 */
using UnityEngine;

public class GroundPartController : MonoBehaviourExtends
{
    private bool innerAwaked = false;

    public GameObject exiter { get; private set; }

    private void Awake()
    {
        var groupDataTr = transform.Find("GroupData");
        groupDataTr.gameObject.AddComponent<DelayActivation>();
        var exiterTr = transform.Find("GroupData/Exiter");
        exiter = exiterTr.gameObject;
    }

    private void Update()
    {
        if (!innerAwaked)
            InnerAwake();
        else
            enabled = false;
    }

    private void InnerAwake()
    {
        var runCtrl = RefCache.Get<RunSceneController>("RunSceneController");
        if (runCtrl.tutorialFlag)
        {
            // 教育支援
            innerAwaked = true;
            return;
        }

        var gos = GameObject.FindGameObjectsWithTag("Ground");
        if (gos == null)
            return;

        // 背景選択
        foreach (var go in gos)
        {
            var sp = go.GetComponent<SpriteRenderer>();
            // Objects without their own renderer fall back to a child named Sprite; objects with
            // neither are skipped.
            if (!sp)
            {
                // アライン調整物に含まれる場合は、
                // 一つ下の Sprite をリソースする
                var tr = go.transform.Find("Sprite");
                if (tr)
                    sp = tr.GetComponent<SpriteRenderer>();
            }
            if (!sp)
                continue;
            var spStr = sp.sprite.ToString();

            // 抽選結果を使う背景ファイル名を流用する
            for (var i = 5; i > 0; --i)
            {
                // Counting down from 5, the first match wins; a sprite name containing f_stg01_03
                // takes groundSprites[2].
                if (spStr.IndexOf(string.Format("f_stg01_0{0}", i)) != -1)
                {
                    sp.sprite = RunParameter.instance.groundSprites[i - 1];

                    // 背景描画順調整
                    sp.sortingOrder = -1;
                    break;
                }
            }
        }

        innerAwaked = true;
    }
}
