/*
 * Plays a list of EaseProperty steps, provided easeAnimation is called every frame. Steps with the
 * same name play one after another in the order added, while the zoom and move chains advance side
 * by side. Each time the accumulated time reaches loopTime, every step is rewound and both chains
 * restart: forever when count is 0, otherwise until count cycles pass. easeController and
 * easeAnimationCheck share moveId/zoomId and the current step fields to walk each chain by count
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

public class EaseTween {
    /*↓同じオブジェクトに複数のイージングアニメーションを設定する用*/
    private List<EaseProperty> easeList = new List<EaseProperty>();   //イージング全体の設定値
    private int nowCount;   //現在 アニメーションの表示回数
    private int loopCount;  //アニメーションの総表示回数 
    
    private float nowTime;
    private float loopTime;

    #region easeの種類
    private int moveId; //現在 連続で表示させる回数
    private int moveCount;
    private EaseProperty moveEaseObj;

    private int zoomId; //現在 連続で表示させる回数
    private int zoomCount;
    private EaseProperty zoomEaseObj;
    #endregion
    /*↑同じオブジェクトに複数のイージングアニメーションを設定する用*/
    private bool masterBool = true;   //処理をメソッド内に入るかどうかのフラグ 

    //Tween演出用コンストラクタ
    public EaseTween(int count,float lt,bool mbool) {
        //初期化
        nowCount = 0;
        loopCount = count;
        nowTime = 0;
        // The extra 0.1 s pads the period, so lt 0.5 gives a 0.6 s cycle.
        loopTime = lt+0.1f; 
        moveId = 0;
        moveCount = 0;
        zoomId = 0;
        zoomCount = 0;
        masterBool = mbool;
    }

    //イージングアニメーションの定義の追加（イージング対象のゲームオブジェクト、種類、表示時間、始点、終点、カーブ）
    //イージングアニメーションの設定を追加する際に使用する
    public void easeAdd(GameObject gobj,string name,float edtime, float sx, float sy, float ex, float ey, float cur) {
        //同じ名前の明細の数を取得
        List<EaseProperty> ea = easeList.FindAll(m => m.name == name);

        // The number of earlier steps with this name becomes the new step's count, so moves added
        // first, second and third get 0, 1 and 2.
        easeList.Add(new EaseProperty(name, ea.Count, gobj, edtime, sx, sy, ex, ey, cur));

        switch (name) {
            case "move":
                moveCount++;
                break;
            case "zoom":
                zoomCount++;
                break;
            default:
                break;
        }
    }

    //アニメーションの設定を開始する
    public void easeAnimation() {

        if (masterBool == false) {
            return;
        }

        nowTime += Time.deltaTime;

        if (nowTime>=loopTime) {
            // nowCount counts the finished cycles; with a nonzero count the tween stops after that
            // many.
            nowCount++;

            if (loopCount==0) {
                nowCount = 0;
                easeReset();
                easeSelect();
            } else {
                if (nowCount >= loopCount) {
                    // Once the count is reached, no reset or selection runs and nowTime is never
                    // cleared, so this branch repeats on every later frame.
                    masterBool = true; 
                } else { 
                    easeReset();
                    easeSelect();
                }
            }

        } else {
            easeSelect();
        }
    }

    private void easeReset() {
        nowTime = 0;
        foreach (EaseProperty e in easeList) {
            e.stopReset();
            // After stopReset, each step's delegate reaches its end at once, zeroing its own time
            // without moving the object. endBool is then cleared so the step can be picked again.
            e.animationDelegate();
            e.endBool = false;
        }
        moveId      = 0;
        moveEaseObj = null;
        zoomId      = 0;
        zoomEaseObj = null;
    }

    //アニメーションの設定を開始する
    private void easeSelect() {
        // Zoom advances before move within a frame, and a kind with no steps added is skipped.
        if (zoomCount > 0) {
            easeController(zoomEaseObj, "zoom");
        }

        if (moveCount > 0) {
            easeController(moveEaseObj, "move");
        }
    }

    //setの次のモードを選定
    /* アニメーションオブジェクト*/
    /* イージングの種類*/
    private void easeController(EaseProperty animation,string name) {

        // A step is only picked on this frame and first runs on the next one.
        if (animation == null) {
            easeAnimationCheck(name);
        } else {
            if (!animation.endBool) {
                animation.animationDelegate();
            } else {
                easeAnimationCheck(name);
            }
        }
    }

    private void easeAnimationCheck(string name) {
        EaseProperty easeob = easeList.Find(m => m.name == name );

        switch (name) {
            case "move":
                easeob = easeList.Find(m => m.name == name && m.count == moveId);
                if (easeob != null) {
                    moveEaseObj = easeob;
                    moveId++;
                } else {
                    // After the last step no match exists, so the index wraps to 0. Finished steps
                    // keep endBool true until easeReset, so the chain then cycles through them
                    // without moving anything until the period ends.
                    moveId = 0;
                }
                break;
            case "zoom":
                easeob = easeList.Find(m => m.name == name && m.count == zoomId);
                if (easeob != null) {
                    zoomEaseObj = easeob;
                    zoomId++;
                } else {
                    zoomId = 0;
                }
                break;
            default:
                break;
        }
    }
}
