/*
 * Slides the object in once at Start through an added NGUI TweenPosition, filled from the
 * inspector fields and driven by either the inspector curve or a built-in one.
 */
using UnityEngine;

public class DialogInController : MonoBehaviour {
    /*TweenPositionの処理の見本*/
    public bool DrawCurveBool = false;
    private TweenPosition tp;
    public Vector3 from = new Vector3(0f, -1000f, 1f);  //TweenPosition.fromと同じ
    public Vector3 to = new Vector3(0f, 0f, 0f);        //TweenPosition.toと同じ
    public float fromDuration = 1.2f;                    //TweenPosition.durationと同じ
    
    
    //アニメーションカーブ
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    void Start () {
        //TweenPositionコンポーネント作成
        tp = this.gameObject.AddComponent<TweenPosition>();
        //TweenPositionに値をペースト
            //移動開始位置
        tp.from = from;
            //移動終了位置
        tp.to = to;
        // Starts the tween's value at from, so the object begins at the start position.
        tp.value = tp.from;
        tp.duration = fromDuration;
        tp.delay = 0.07f;
        tp.style = UITweener.Style.Once;

        ////評価曲線
        if (DrawCurveBool) {
            tp.animationCurve = animationCurve;
        }
        else {
            // The middle key lies above 1, so near 70% of the duration the object passes to by
            // about 4% of the path before settling. With the default 1000-unit rise that is about
            // 42 units.
            tp.animationCurve = new AnimationCurve(
                    new Keyframe(0, 0, 0.04959631f, 0.04959631f),
                    new Keyframe(0.6983687f, 1.0423601f, 3.864483f, -1.2220516f),
                    new Keyframe(1, 1, 1.0438102f, 1.0438102f));
        }
        tp.PlayForward();
    }
}
