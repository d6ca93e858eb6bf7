using UnityEngine;
using SimpleJSON;

/// <summary>
/// Empty MonoBehaviour with no members.
/// </summary>
public class AdFox : MonoBehaviour {

	
}
