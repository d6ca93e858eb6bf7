/*
 * Receives one present whose ID is this object's name, via the InBoxPresent on DialogChild.
 */
using UnityEngine;

public class PresentButton : MonoBehaviour {

  public void OnClick(){
    var id = int.Parse( gameObject.name );
    var inbox = GameObject.Find("DialogChild").GetComponent<InBoxPresent>();
    if( inbox != null ) inbox.OnClickReceiveOne( id );
  }
}
