/*
 * Moves the object right by movePtX and back in two eased steps, repeating every 0.6 seconds, when
 * btnAnimationBool is already true at Start.
 */
using UnityEngine;

/*ボタンの横移動（点滅アニメーションと点滅と同じ動作をさせる）*/
public class BtnYokoAni : MonoBehaviour {
    /*アニメーションはじまりのフラグ*/
    public bool btnAnimationBool;
	/*点滅防止オブジェクト*/
	private EaseTween eNormal;
    public float movePtX = 15;

	void Start () {
		eNormal = new EaseTween(0,0.5f,btnAnimationBool);
		eNormal.easeAdd(this.gameObject,"move",0.2f,0,0,movePtX,0,0.4f); 		//外→右

        eNormal.easeAdd(this.gameObject, "move", 0.12f, movePtX, 0, 0, 0, 0.6f);    //右→中

    }

	void Update () {
		/*イージングアニメーション*/
		eNormal.easeAnimation();
	}
}
