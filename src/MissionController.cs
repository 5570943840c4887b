using UnityEngine;

/// <summary>
/// Placeholder component with empty callbacks.
/// </summary>
public class MissionController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
