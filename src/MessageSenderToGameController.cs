/*
 * Forwards the configured method name by SendMessage to the scripts on the GC-tagged object
 * whenever a collider tagged Player enters this trigger.
 */
using UnityEngine;

public class MessageSenderToGameController : MonoBehaviour {
    GameObject gameControllerGameObject;
    public string messageToSend;
	// Use this for initialization
	void Start () {
        gameControllerGameObject = GameObject.FindGameObjectWithTag("GC");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    void OnTriggerEnter(Collider C)
    {
        if (C.gameObject.tag == "Player")
        {
            gameControllerGameObject.gameObject.GetComponent<GameController>().SendMessage(messageToSend);
        }
    }
}
