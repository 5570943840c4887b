// Stand-in for the first-person-shooter kit, outside code that can't be had: only the members that
// the game's scripts call. The kit's damage and deaths are the host's part (see example/).
using UnityEngine;

public class FPSPlayer : MonoBehaviour
{
    public float hitPoints = 100f;
    public float maximumHitPoints = 100f;

    public void FullHealth()
    {
        hitPoints = maximumHitPoints;
    }

    public void reviveFullHealth()
    {
        hitPoints = maximumHitPoints;
    }
}

public class CharacterDamage : MonoBehaviour
{
    public float hitPoints = 100f;
}
