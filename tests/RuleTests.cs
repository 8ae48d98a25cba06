/*
 * Checks two rules that need no running scene: how TokenInfo.Configure sets the sprite and falling
 * flag for each kind of token, and how SaveData.TemPlayer matches names. The assembly attribute
 * runs every test in the assembly one at a time, so tests that share static game state such as
 * Main.main cannot overlap.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    [Fact]
    public void TokenInfoConfigureSetsSpriteAndFallingPerKind()
    {
        var info = new TokenInfo();
        info.Configure(TipoToken.Rock);
        Assert.Equal(("rock_01", false), (info.TokenSprite, info.PodeCair));
        info.Configure(TipoToken.Key3);
        Assert.Equal(("key", true), (info.TokenSprite, info.PodeCair));
        info.Configure(TipoToken.Bigrock_05);
        Assert.Equal(("bigrock_05_1", false), (info.TokenSprite, info.PodeCair));
        // A bonus power-up keeps the previous PodeCair, and without a level screen only sets its sprite.
        info.Configure(TipoToken.PowerUp03A);
        Assert.Equal(("onboard_powerup_03a", false), (info.TokenSprite, info.PodeCair));
        info.Configure(TipoToken.Token);
        Assert.Equal((string.Empty, true), (info.TokenSprite, info.PodeCair));

        // Once a LevelInterface exists, configuring a bonus power-up raises its TemBonusPowerUp
        // count from 0 to 1.
        var level = new GameObject("Level").AddComponent<LevelInterface>();
        info.Configure(TipoToken.PowerUp02);
        Assert.Equal(1, level.TemBonusPowerUp);
        Object.Destroy(level.gameObject);
    }

    [Fact]
    public void TemPlayerMatchesExactCaseSensitiveNames()
    {
        // Only an exact, case-sensitive match counts. A different case or a prefix of a name
        // returns false.
        var save = new SaveData { playerList = new List<Player> { new Player("Ann"), new Player("Bob") } };
        Assert.True(save.TemPlayer("Bob"));
        Assert.False(save.TemPlayer("bob"));
        Assert.False(save.TemPlayer("Bo"));
    }
}
