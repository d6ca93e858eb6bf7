/*
 * Holds one timed easing step and advances it one frame per delegate call. Elapsed time is
 * accumulated, shaped by curve into an X/Y offset, and added to the start point as local position
 * (move) or local scale (zoom). count is the step's order among steps with the same name, which
 * EaseTween uses to chain them.
 */
using UnityEngine;

public class EaseProperty : System.IComparable<EaseProperty> {
    /*インスペ*/
    public delegate void AnimationDelegate();	//アクセス、定義
    
    /*座標計算用*/    
    public float nowTime;
    public float endTime;

    /*最終カウント判定用*/
    public string name;         //イージングの名前
    public int count;           //イージングアニメーションの個数 
    
    public GameObject gobj;     //アニメーションさせたいゲームオブジェクト
    public float stX;           //始点
    public float stY;
    public float stZ;
    public float edX;           //終点
    public float edY;
    public float edZ;
    public float curve=1;
    public bool endBool;        //前の動作が終了したかどうかのフラグ
    public AnimationDelegate animationDelegate;


    /*ゲームオブジェクトのアニメーション定義追加のコンストラクタ*/
    /* イージングの種類 */
    /* 各イージングのトータル表示回数*/
    /* イージングアニメーション対象のゲームオブジェクト */
    /* イージングアニメーションのトータル表示秒数 */
    /* アニメーションの始点Ｘ座標 */
    /* アニメーションの始点Ｙ座 */
    /* アニメーションの終点Ｘ座標 */
    /* アニメーションの終点Ｙ座標*/
    /* アニメーションを滑らかにするカーブ(1以上：最終位置近くからゆっくり進める、1未満：時間当たりの移動量) */
    public EaseProperty(string n,int c, GameObject g,float edt,float sx,float sy,float ex,float ey,float cur) {
        name = n;
        count = c;
        nowTime = 0;
        endTime = edt;
        gobj = g;
        stX = sx;
        stY = sy;
        edX = ex;
        edY = ey;
        curve = cur;

        endBool = false;

        // Only "move" and "zoom" get a delegate. Zoom fixes the Z scale at 1, and move fixes local
        // Z at 0.
        switch (name) {
            case "move":
                stZ = 0;
                edZ = 0;
                animationDelegate = eMove;
                break;
            case "zoom":
                stZ = 1;
                edZ = 1;
                animationDelegate = eZoom;
                break;
            default:
                break;
        }
    }

    /*比較メソッドの定義（比較対象のインスタンス）*/
    public int CompareTo(EaseProperty other) {
        // Every non-null instance compares equal, so sorting puts steps in no particular order.
        if (other == null) {
            return 1;
        } else {
            return 0;
        }
    }

    /*再設置をする際に使上値初期化*/
    public void stopReset() {
        // Setting nowTime to endTime makes the next timeCount call reach the end at once,
        // rewinding to 0 without writing the transform.
        nowTime = endTime;
    }

    /*イージング終了時間を算出し、大小関係を判断するメソッド*/
    private bool timeCount() {
        bool fBool = false;
        nowTime += Time.deltaTime;

        if (nowTime >= endTime) {
            nowTime = 0;
            endBool = true;
            fBool = true;
        }
        return fBool;
    }

    /*位置の移動に対して適用するメソッド*/
    private void eMove() {
        float[] dac = new float[2];

        bool timeBool = timeCount();
        if (timeBool == false) {
            dac = distanceAndCurve(endTime, nowTime, stX, stY, edX, edY, curve);
            gobj.transform.localPosition = new Vector3(stX + dac[0], stY + dac[1], stZ);
        }
    }

    /*拡大縮小に対して適用するメソッド*/
    private void eZoom() {
        float[] dac = new float[2];

        bool timeBool = timeCount();
        if (timeBool == false) {
            dac = distanceAndCurve(endTime, nowTime, stX, stY, edX, edY, curve);
            gobj.transform.localScale = new Vector3(stX + dac[0], stY + dac[1], stZ);
        }
    }

    /*移動距離と状況を合わせて設定する*/
    //値（イージング表示終了時間、経過時間、始点Ｘ、始点Ｙ、終点Ｘ、終点Ｙ、カーブ）
    private float[] distanceAndCurve(float endt,float nowt,float sX,float sY,float eX,float eY,float cv) {
        // Progress is (elapsed/total)^curve, which stays below 1 because callers skip the
        // finishing frame. For example, 0.1 of 0.2 s with curve 0.4 gives 0.5^0.4 ≈ 0.758, so a
        // move from 0 to 15 sits at about 11.4.
        float raito = Mathf.Pow(nowt / endt, cv);
        return new float[] { (eX-sX) * raito, (eY-sY) * raito };
    }
}
