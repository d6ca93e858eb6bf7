/*
 * Replays a non-looping NGUI sprite animation: Update counts calls rather than seconds, and once
 * _count reaches rate, it calls Reset and starts counting again.
 */
using UnityEngine;

/*連続してアニメーションをループさせる*/
public class LoopAnimation : MonoBehaviour {
    private int _count;
    private UISpriteAnimation _sc;
    public int fps = 8;
    public int rate = 240;

	void Start () {
        _count = 0;

        _sc = this.gameObject.GetComponent<UISpriteAnimation>();
        _sc.loop = false;
        _sc.framesPerSecond = fps;
    }

	void Update () {
        /*アニメーションを連続表示させる処理*/
        if (_count >= rate) {
            _count = 0;
            _sc.Reset();
            _sc.loop = false;
        } else {
            _count++;
        }
    }
}
