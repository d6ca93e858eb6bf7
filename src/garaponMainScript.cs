/*
 * Keeps its Animator paused at start and relays tamaOut and tamaEndCheak to the GaraponScript on
 * its parent, which must exist when Start runs.
 */
using UnityEngine;

public class GaraponMainScript : MonoBehaviour
{
		private Animator thisAni;
		GaraponScript parentSc;
		// Use this for initialization
		void Start ()
		{
				thisAni = gameObject.GetComponent<Animator>();
				thisAni.speed = 0f;
				GameObject parentObj = this.gameObject.transform.parent.gameObject;
				parentSc = parentObj.GetComponent<GaraponScript>();
		}

		// Update is called once per frame
		void Update ()
		{

		}
		
		public void tamaOut()
		{
		parentSc.tamaOut();
		}
		public void tamaEndCheak()
		{
			parentSc.tamaEndCheak();
		}
		
}
