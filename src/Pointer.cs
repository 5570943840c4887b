using UnityEngine;

/// <summary>
/// autocheck is true in fire-button mode and false in auto-fire mode.
/// </summary>
public class Pointer : MonoBehaviour {
    public static bool autocheck;
}
