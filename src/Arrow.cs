/*
 * Spins a marker about its up axis and eases it a tenth of the way per frame toward one of two
 * targets; entering a trigger named Up or Down flips which target it seeks.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
    public Transform upArrow, downArrow;
    public bool movingUp;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        transform.Rotate(Vector3.up * Time.deltaTime * 100f);
        if(movingUp)
        {
            transform.position = Vector3.Lerp(transform.position, upArrow.transform.position, .1f);
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, downArrow.transform.position, .1f);
        }
	}
    void OnTriggerEnter(Collider C)
    {
        if(C.gameObject.name == "Up")
        {
            movingUp = false;
        }
        if (C.gameObject.name == "Down")
        {
            movingUp = true;
        }
    }
}
