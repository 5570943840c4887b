using UnityEngine;

/// <summary>
/// Shared PlayerPrefs key names. Renaming a value makes existing saved progress unreachable.
/// </summary>
public class PP : MonoBehaviour {
    public static string LevelToLoadPrefs = "letoloprefs";
    public static string UnlockedLevelPrefs = "unleprefs";
    public static string CashPrefs = "caprefs";
    public static string soundPrefs = "soprefs";
    public static string musicPrefs = "muprefs";
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
