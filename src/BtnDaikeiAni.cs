/*
 * Builds an EaseTween of two zoom entries, the second reversing the first between 1.0 and zoomPt,
 * and advances it every Update.
 */
using UnityEngine;

public class BtnDaikeiAni : MonoBehaviour {
	public bool btnAnimationBool = false;
	public float zoomPt = 0.95f;
	EaseTween eNormal;
	
	void Start () {
		eNormal = new EaseTween(0,1.0f,btnAnimationBool);
		eNormal.easeAdd(gameObject,"zoom",0.5f,1.0f,1.0f,zoomPt,zoomPt,1.0f);
		eNormal.easeAdd(gameObject,"zoom",0.5f,zoomPt,zoomPt,1.0f,1.0f,1.0f);
	}
	void Update () {
		eNormal.easeAnimation();
	}
}
