using UnityEngine;

/// <summary>
/// Empty component; it has no behaviour.
/// </summary>
public class NetworkViewManager : MonoBehaviour
{
	
	// Use this for initialization
	void Start ()
	{

	}

}
