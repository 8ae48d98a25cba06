/*
 * Describes one board token. Configure maps a TipoToken to a sprite name and to PodeCair. PodeCair
 * is true for plain tokens, keys and the tool power-ups, and false for rocks, gates, metal, imps,
 * locks and big rocks. The four onboard power-ups leave PodeCair unchanged and instead flag the
 * current LevelInterface, when one exists. A value with no case only updates TipoToken.
 */
using UnityEngine;

[System.Serializable]
public class TokenInfo
{
    public TipoToken TipoToken;
    public string TokenSprite;
    /// <summary>
    /// Defaults to true; Configure overwrites it only in cases that set it.
    /// </summary>
    public bool PodeCair = true;   

    public void Configure(TipoToken _tipo)
    {
        TipoToken = _tipo;
        switch (_tipo)
        {
            // Plain tokens clear any sprite name left from an earlier type.
            case TipoToken.Token:
                PodeCair = true;
                TokenSprite = string.Empty;
                break;
            case TipoToken.Rock:
                PodeCair = false;               
                TokenSprite = "rock_01";
                break;
            case TipoToken.Gate:
                PodeCair = false;
                TokenSprite = "gate";
                break;
            case TipoToken.Metal:
                PodeCair = false;
                TokenSprite = "metal_01";
                break;
            case TipoToken.Imp:
                PodeCair = false;
                TokenSprite = "imp";
                break;
            // All four keys share one sprite, so only TipoToken tells them apart; the same holds
            // for the locks below.
            case TipoToken.Key1:
            case TipoToken.Key2:
            case TipoToken.Key3:
            case TipoToken.Key4:
                PodeCair = true;
                TokenSprite = "key";
                break;
            case TipoToken.Lock1:
            case TipoToken.Lock2:
            case TipoToken.Lock3:
            case TipoToken.Lock4:
                PodeCair = false;
                TokenSprite = "lock";
                break;
            // PodeCair is not touched here, so a TokenInfo reconfigured from Rock to a power-up
            // keeps false. The LevelInterface.instance check skips the flag when no level
            // interface exists.
            case TipoToken.PowerUp01:
                TokenSprite = "onboard_powerup_01";
                if (LevelInterface.instance)
                {
                    LevelInterface.instance.TemBonusPowerUp = 1;
                }
                break;
            case TipoToken.PowerUp02:
                TokenSprite = "onboard_powerup_02";
                if (LevelInterface.instance)
                {
                    LevelInterface.instance.TemBonusPowerUp = 1;
                }
                break;
            case TipoToken.PowerUp03A:
                TokenSprite = "onboard_powerup_03a";
                if (LevelInterface.instance)
                {
                    LevelInterface.instance.TemBonusPowerUp = 1;
                }
                break;
            case TipoToken.PowerUp03B:
                TokenSprite = "onboard_powerup_03b";                
                if (LevelInterface.instance)
                {
                    LevelInterface.instance.TemBonusPowerUp = 1;
                }
                break;

            // Each big rock gets its own sprite name and PodeCair false.
            case TipoToken.Bigrock_01:
                TokenSprite = "bigrock_01_1";
                PodeCair = false;
                break;
            case TipoToken.Bigrock_02:
                TokenSprite = "bigrock_02_1";
                PodeCair = false;
                break;
            case TipoToken.Bigrock_03:
                TokenSprite = "bigrock_03_1";
                PodeCair = false;
                break;
            case TipoToken.Bigrock_04:
                TokenSprite = "bigrock_04_1";
                PodeCair = false;
                break;
            case TipoToken.Bigrock_05:
                TokenSprite = "bigrock_05_1";
                PodeCair = false;
                break;
            case TipoToken.Bigrock_06:
                TokenSprite = "bigrock_06_1";
                PodeCair = false;
                break;
            case TipoToken.Bigrock_07:
                TokenSprite = "bigrock_07_1";
                PodeCair = false;
                break;
            case TipoToken.Bigrock_08:
                TokenSprite = "bigrock_08_1";
                PodeCair = false;
                break;

            // Unlike the onboard power-ups above, the tool power-ups set PodeCair true and do not
            // flag LevelInterface.
            case TipoToken.PowerUpHammer:
                TokenSprite = "powerup_hammer";                
                PodeCair = true;
                break;
            case TipoToken.PowerUpLightning:
                TokenSprite = "powerup_lighning";
                PodeCair = true;
                break;
            case TipoToken.PowerUpStake:
                TokenSprite = "powerup_stake";
                PodeCair = true;
                break;
            case TipoToken.PowerUpTorch:
                TokenSprite = "powerup_torch";
                PodeCair = true;
                break;
            case TipoToken.PowerUpWand:
                TokenSprite = "powerup_wand";
                PodeCair = true;
                break;
            case TipoToken.PowerUpWhirlwind:
                TokenSprite = "powerup_whirlwind";
                PodeCair = true;
                break;
        }
    }
}
