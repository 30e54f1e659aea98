using System.Linq;
using System.Text.RegularExpressions;
using DBZUtils;
using RoR2;
using UnityEngine;
using Xunit;

public class SkillTests
{
    /// <summary>
    /// Escaped, so parentheses and dots in the text match literally.
    /// </summary>
    static int Count(string log, string text) => Regex.Matches(log, Regex.Escape(text)).Count;

    [Fact]
    public void GiganticRoarChargesWithItsSoundThenFiresTheBeam()
    {
        var log = Game.Play("spawn Broly (SSJ)", "enemy 5000", "press special", "tick 1");
        // SSJ starts with 3 ki and Gigantic Roar costs 0.55.
        Assert.Equal(3f - 0.55f, Game.Body.GetComponent<KiBehaviour>().ki, 2);
        log += Game.Play("tick 180");
        Game.InOrder(log, "NoMovement: Secondary", "sound 994274522", "NoMovement: SecondaryFire", "sound 2582106326", "[Enemy] took", "NoMovement: Idle");
    }

    [Fact]
    public void BlastMeteorShieldsLocksSkillsAndFiresMeteorsForFourSeconds()
    {
        Game.Play("spawn Broly (LSSJ)", "press special", "tick 1");
        var camera = Game.Body.GetComponent<CameraTargetParams>();
        Assert.Equal("Special", Game.State("NoMovement"));
        Assert.Contains(Object.FindObjectsOfType<GameObject>(), g => g.name == "Sphere");
        Assert.Equal(CameraTargetParams.AimType.Aura, camera.aimType);
        // While Blast Meteor runs, other skills are locked.
        Assert.Contains("primary is not ready", Game.Play("press primary"));
        var log = Game.Play("tick 205");
        Assert.Equal("Idle", Game.State("NoMovement"));
        // 205 ticks cover the whole special; the meteor count must fall between 180 and 240.
        Assert.InRange(Count(log, "fired BrolyBlasterMeteorProjectile (damage 96)"), 3 * 60, 3 * 80);
        Assert.DoesNotContain(Object.FindObjectsOfType<GameObject>(), g => g.name == "Sphere");
        Assert.Equal(CameraTargetParams.AimType.Standard, camera.aimType);
        Assert.DoesNotContain("not ready", Game.Play("press primary"));
    }

    [Fact]
    public void GiganticCatastropheAfterSwitchPaysTheSpecialCostThenFiresBeamAndMeteors()
    {
        var log = Game.Play("spawn Broly (LSSJ)", "enemy 5000", "switch", "press special", "tick 1");
        Assert.Contains("special is now Gigantic Catastrophe", log);
        // After the switch, the special costs 0.55 out of LSSJ's 4 ki.
        Assert.Equal(4f - 0.55f, Game.Body.GetComponent<KiBehaviour>().ki, 2);
        log = Game.Play("tick 180");
        Game.InOrder(log, "NoMovement: SpecialAltFire", "sound 2582106326", "fired BrolyBlasterMeteorProjectile", "NoMovement: Idle");
        Assert.DoesNotContain("SecondaryFire", log);
        // Exactly five meteors come with the beam.
        Assert.Equal(5, Count(log, "fired BrolyBlasterMeteorProjectile"));
        Assert.True(Game.Enemy.healthComponent.health < 5000f);
    }

    [Fact]
    public void SpreadShotFiresEightBlastsUnderTheSpeedBuff()
    {
        Game.Play("spawn Broly (SSJ)");
        // Crits are turned off so the damage figures below are exact.
        Game.Body.baseCrit = 0f;
        var log = Game.Play("enemy 5000", "press secondary", "tick 1");
        // Spread Shot costs 0.2 out of SSJ's 3 ki.
        Assert.Equal(3f - 0.2f, Game.Body.GetComponent<KiBehaviour>().ki, 2);
        log += Game.Play("tick 100");
        Assert.Equal(8, Count(log, "fired KiBlastProjectileGreenNoTarget (damage 64.79"));
        Assert.Equal(8, Count(log, "[Enemy] took 64.79"));
        Game.InOrder(log, "Idle1: KiBlasts", "fired", "buff speedX2 added", "Idle1: KiBlasts", "buff speedX2 removed", "animator trigger trigger", "Idle1: Idle");
        Game.Play("press secondary", "tick 3");
        // Interrupting the state from outside must still remove the speed buff.
        EntityStateMachine.FindByCustomName(Game.Body.gameObject, "Idle1").SetInterruptState(new EntityStates.Idle(), EntityStates.InterruptPriority.Vehicle);
        Game.Play("tick 1");
        Assert.False(Game.Body.HasBuff(Prefabs.speedX2Buff));
    }

    [Fact]
    public void SuperExplosiveWaveShowsTheGreenChargeThenTheGreenBeam()
    {
        var log = Game.Play("spawn Broly", "enemy 5000", "press special", "tick 200");
        Game.InOrder(log, "NoMovement: ExplosiveWave", "effect SuperExplosiveWaveChargeEffectGREEN", "NoMovement: ExplosiveWaveFire",
            "effect SuperExplosiveBeamEffectGREEN", "[Enemy] took", "NoMovement: Idle");
    }

    [Fact]
    public void DbzUtilsSkillsRunFromKeyToEnd()
    {
        Game.Play("spawn Broly");
        // No crits, so the hits land at exactly 30, 36 and 144.
        Game.Body.baseCrit = 0f;
        var log = Game.Play("enemy 5000", "press primary", "tick 30", "press secondary", "tick 30");
        Game.InOrder(log, "Weapon: DBZMeleeSkillState", "sound 1678111780", "[Enemy] took 30 damage", "Weapon: Idle",
            "NoMovement: QuickEventProjectileState", "fired KiBlastProjectileGreenNoTarget (damage 36)", "[Enemy] took 36 damage", "NoMovement: Idle");
        log = Game.Play("press utility", "tick 60");
        Game.InOrder(log, "NoMovement: BaseKiState", "NoMovement: Idle");
        // Broly's maximum ki is 1, so Ki Charge ends on a full bar.
        Assert.Equal(1f, Game.Body.GetComponent<KiBehaviour>().ki);
        Game.Play("spawn Broly (Wrath)");
        Game.Body.baseCrit = 0f;
        log = Game.Play("enemy 5000", "press special", "tick 80");
        Game.InOrder(log, "Idle1: GiganticRageState", "[Enemy] took 144 damage", "Idle1: Idle");
    }

    [Fact]
    public void SkillStartsOnlyWithItsKiCostAndKiRegenerates()
    {
        Game.Play("spawn Broly");
        var ki = Game.Body.GetComponent<KiBehaviour>();
        Assert.Contains("utility is not ready", Game.Play("press utility"));
        ki.ki = 0.5f;
        Assert.Contains("special is not ready", Game.Play("press special"));
        Game.Play("press secondary", "tick 1");
        // 0.5 − 0.2 = 0.3.
        Assert.Equal(0.3f, ki.ki, 2);
        Game.Play("tick 50");
        // Fifty ticks regenerate 0.02: 0.3 → 0.32.
        Assert.Equal(0.32f, ki.ki, 3);
        Game.Play("press utility", "tick 10");
        // Ten ticks of Ki Charge raise it from 0.32 to 0.42.
        Assert.Equal(0.42f, ki.ki, 2);
    }
}
