using UnityEngine;

/// <summary>
/// A power-up button of the level's bar, shown only once the player has unlocked it.
/// </summary>
public class LevelPowerUp : MonoBehaviour
{
    public LevelPowerUps PowerUp;
    public PowerUpSave PowerUpSave;

    void Start()
    {
        PowerUpSave = Main.main.player.GetPowerUpSave(PowerUp);
        gameObject.SetActive(PowerUpSave.Unlocked);
    }

    /// <summary>
    /// Makes this the bar's active power-up; a second click clears it.
    /// </summary>
    public void Click()
    {
        LevelPowerUpBar.instance.ActivePowerUp = LevelPowerUpBar.instance.ActivePowerUp == this ? null : this;
    }
}
