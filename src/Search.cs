using UnityEngine;

/// <summary>
/// Has empty Start and Update; no behaviour is defined here.
/// </summary>
public class Search : MonoBehaviour {
  // Use this for initialization
  void Start () {
  }
	
  // Update is called once per frame
  void Update () {
  }      
}
