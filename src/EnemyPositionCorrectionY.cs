/*
 * Raises the object's y by correctionValue on Start and on every enable. The shifts add up rather
 * than setting a fixed height.
 */
using UnityEngine;

public class EnemyPositionCorrectionY : MonoBehaviour 
{
	public float correctionValue;


	void Start () 
	{
		Vector3 position = this.transform.position;
		position.y += correctionValue;
		this.transform.position = position;
	}


	private void OnEnable () 
	{
		Vector3 position = this.transform.position;
		position.y += correctionValue;
		this.transform.position = position;
	}
}
