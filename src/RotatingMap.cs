using UnityEngine;

/// <summary>
/// Spins the object around its local X axis at 60 degrees per second.
/// </summary>
public class RotatingMap : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        gameObject.transform.Rotate(Vector3.right * Time.deltaTime * 60f);
	}
}
