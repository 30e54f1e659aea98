/*
 * Checks the LSSJ passive revive. A lethal hit is survived with buffs, a heal, immunity, the
 * Special state and ki set to 4, a second lethal hit in the same stage kills, and SSJ, which lacks
 * the passive, dies at once.
 */
using DBZUtils;
using Xunit;

public class ReviveTests
{
    [Fact]
    public void SaiyanPowerRevivesOnceAStageWithBlastMeteorForFree()
    {
        var log = Game.Play("spawn Broly (LSSJ)", "tick 60", "hit 100000", "tick 1");
        var health = Game.Body.healthComponent;
        Assert.True(health.alive);
        Game.InOrder(log, "buff e added", "buff Immune added", "healed 220", "immune to 100000 damage", "Body: Special");
        Assert.Equal(4f, Game.Body.GetComponent<KiBehaviour>().ki);
        log = Game.Play("tick 250");
        Game.InOrder(log, "buff Immune removed", "Body: DBZCharacterMain");
        Assert.Contains("died", Game.Play("hit 100000"));
        Assert.False(health.alive);
    }

    [Fact]
    public void BodyWithoutBrolyReviveDiesAtOnce()
    {
        var log = Game.Play("spawn Broly (SSJ)", "hit 100000");
        Assert.Contains("died", log);
        Assert.DoesNotContain("buff", log);
    }
}
