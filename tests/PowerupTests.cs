/*
 * Checks how the ki powerup bar fills and what a full bar does: kills and ki spending raise it, a
 * full bar turns base Broly into Wrath, and LSSJ does not transform even at five times full.
 */
using DBZUtils;
using Xunit;

public class PowerupTests
{
    [Fact]
    public void KillsAndKiSpentFillTheBarByTheConfigCoefficients()
    {
        Game.Play("spawn Broly", "enemy 10", "press primary", "tick 30");
        var ki = Game.Body.GetComponent<KiBehaviour>();
        Assert.Equal(0.01f, ki.powerup, 5);
        Game.Play("press secondary", "tick 1");
        // After the kill the bar is 0.01, and secondary adds 0.2 × 0.0025 = 0.0005, so 0.0105 is
        // expected, compared to five decimal places.
        Assert.Equal(0.01f + 0.2f * 0.0025f, ki.powerup, 5);
    }

    [Fact]
    public void FullBarTurnsBrolyIntoWrathButLssjStays()
    {
        Game.Play("spawn Broly");
        Game.Body.GetComponent<KiBehaviour>().powerup = 1f;
        var log = Game.Play("tick 1");
        Game.InOrder(log, "[BrolyBody] transforms into Broly (Wrath)Body", "[Broly (Wrath)Body] Body: BasePowerupSpawnState");
        Assert.Equal("Broly (Wrath)Body", Game.Body.name);
        Assert.Contains("Body: DBZCharacterMain", Game.Play("tick 60"));
        Game.Play("spawn Broly (LSSJ)");
        Game.Body.GetComponent<KiBehaviour>().powerup = 5f;
        Assert.DoesNotContain("transforms", Game.Play("tick 5"));
    }
}
