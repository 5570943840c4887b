/*
 * Fills a UI image tagged BZH as the boss health bar. Start records CharacterDamage hit points as
 * the full value, and each frame the fill is current over starting points, so 250 of 1000 gives
 * 0.25.
 */
using UnityEngine;

public class LastLevelBossZombieHealthManager : MonoBehaviour {
    float totalHealth;
    float hitPoints;
    UnityEngine.UI.Image bossZombieHealthBar;

	// Use this for initialization
	void Start () {
        totalHealth = gameObject.GetComponent<CharacterDamage>().hitPoints;
        bossZombieHealthBar = GameObject.FindGameObjectWithTag("BZH").gameObject.GetComponent<UnityEngine.UI.Image>();
	}

    void calculatingRemainingHealth()
    {
        hitPoints = gameObject.GetComponent<CharacterDamage>().hitPoints;
        bossZombieHealthBar.fillAmount = hitPoints / totalHealth;
    }
	// Update is called once per frame
	void Update () {
        calculatingRemainingHealth();
	}
}
