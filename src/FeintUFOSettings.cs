/*
 * Asset holding the emitter's timing values and the weighted tables used to pick each decoy UFO's
 * move type and sprite.
 */
using System;
using UnityEngine;
using UniLinq;

public class FeintUFOSettings : ScriptableObject {
    [Serializable] public class MoveWeight {
        public FeintUFOController.MoveType type;
        public int weight;
    }

    public enum UFOType {
        Lv1,
        Lv2,
        Lv3,
        Lv4,
    }
    [Serializable] public class SpriteWeight {
        public UFOType type;
        public Sprite sprite;
        public int weight;
    }

    // ゲーム開始してから、最初にUFOを発生させるまでの時間
    public float delayTime;

    // 2体のUFOがゲーム中に発生する最小時間差 = intervalBaseTime - (amplitudeTime / 2)
    public float intervalBaseTime;
    // 2体のUFOがゲーム中に発生する最大時間差 = intervalBaseTime + (amplitudeTime / 2)
    public float amplitudeTime;

    public MoveWeight[] moveWeights;

    public SpriteWeight[] spriteWeightsNormal;
    public SpriteWeight[] spriteWeightsSpecial;

    public FeintUFOController.MoveType SelectMoveType()
    {
        // Weights are passed in table order, so the returned index maps straight back to
        // moveWeights. A negative index falls back to the first entry, which requires the table to
        // hold at least one.
        int index = Util.RandomSelectIndex(moveWeights.Select(m => m.weight).ToArray());
        if (index < 0) {
            return moveWeights[0].type;
        }
        return moveWeights[index].type;
    }

    public Sprite SelectSpriteNormal()
    {
        return SelectSpriteImpl(spriteWeightsNormal);
    }

    public Sprite SelectSpriteSpecial()
    {
        return SelectSpriteImpl(spriteWeightsSpecial);
    }

    /// <summary>
    /// Shared by the normal and special tables, with the same negative-index fallback to the first
    /// entry's sprite.
    /// </summary>
    private Sprite SelectSpriteImpl(SpriteWeight[] spriteWeights)
    {
        int index = Util.RandomSelectIndex(spriteWeights.Select(s => s.weight).ToArray());
        if (index < 0) {
            return spriteWeights[0].sprite;
        }
        return spriteWeights[index].sprite;
    }
}
