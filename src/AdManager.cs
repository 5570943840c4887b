using UnityEngine;

/// <summary>
/// Holds the publisher's display status, which decides the buttons and ads a level shows.
/// </summary>
public class AdManager : MonoBehaviour {
    public static int displayStatus;
}
