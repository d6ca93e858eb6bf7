/*
 * Places the object each frame at a target's position plus an offset. fixedX makes
 * relativePosition.x an absolute x and fixedY does the same for y. fixedX takes precedence when
 * both are set.
 */
using UnityEngine;

public class ObjectFollower : MonoBehaviour
{
  public string targetTagName = string.Empty;
  public Vector3 relativePosition = new Vector3(0, 0, 0);
  public bool fixedX;
  public bool fixedY;

  GameObject target;

  void Start()
  {
    // The target is looked up by tag only once. If none is found, the object stays put until
    // ChangeTarget is called.
    target = GameObject.FindWithTag(targetTagName);
  }

  void Update()
  {
    if (!target) {
      return;
    }

    if (fixedX) {
      var position = target.transform.position;
      position.x = relativePosition.x;
      position.y += relativePosition.y;
      position.z += relativePosition.z;
      transform.position = position;
    }
    else if (fixedY) {
      var position = target.transform.position;
      position.x += relativePosition.x;
      position.y = relativePosition.y;
      position.z += relativePosition.z;
      transform.position = position;
    }
    else {
      transform.position = target.transform.position + relativePosition;
    }
  }

  public void ChangeTarget(GameObject obj)
  {
    target = obj;
  }
}
