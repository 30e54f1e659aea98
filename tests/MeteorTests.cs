/*
 * Tests the meteor projectile's homing, explosion and impact sound. Each firing test spawns the
 * LSSJ form and a 5000-health enemy, places that enemy, fires the registered meteor prefab from
 * the origin with identity rotation, then advances ticks and reads the captured log.
 */
using System.Linq;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using Xunit;

public class MeteorTests
{
    /// <summary>
    /// Play with no commands only triggers Game's static constructor, so the plugin is loaded
    /// before the meteor prefab is looked up.
    /// </summary>
    static MeteorTests()
    {
        Game.Play();
    }

    static GameObject Meteor => ContentAddition.projectilePrefabs.Last(p => p.name == "BrolyBlasterMeteorProjectile");

    static string FireMeteorForward(Vector3 enemyPosition)
    {
        Game.Play("spawn Broly (LSSJ)", "enemy 5000");
        Game.Enemy.transform.position = enemyPosition;
        return Game.Play("tick 60") + Game.Capture(() => ProjectileManager.instance.FireProjectile(Meteor, Vector3.zero, Quaternion.identity, Game.Body.gameObject, 96f, 200f, false, DamageColorIndex.Default, null, -1f))
            + Game.Play("tick 300");
    }

    [Fact]
    public void MeteorPassingAnEnemyInsideItsConeTurnsAndHitsIt()
    {
        var log = FireMeteorForward(new Vector3(3f, 0f, 7f));
        Game.InOrder(log, "BrolyBlasterMeteorProjectile exploded", "[Enemy] took 96 damage", "effect BrolyBlasterMeteorProjectileImpactEffect");
        Assert.Equal(5000f - 96f, Game.Enemy.healthComponent.health);
    }

    [Fact]
    public void MeteorWithNoBodyInRangeHitsNothingAndNeverItsOwner()
    {
        // The enemy sits behind the origin at z -7, while the meteor with identity rotation
        // travels along +z and explodes at z 20 with no hit.
        var log = FireMeteorForward(new Vector3(0f, 0f, -7f));
        Assert.Contains("BrolyBlasterMeteorProjectile exploded at (0.0, 0.0, 20.0)", log);
        Assert.DoesNotContain("took", log);
    }

    [Theory]
    [InlineData(10, true)]
    [InlineData(11, false)]
    public void ImpactEffectPostsTheHitSoundOnATenOrLess(int roll, bool posted)
    {
        // Range(0, 101) returns 0 to 100 inclusive, and this finds the first seed whose first draw
        // equals roll. The test relies on the effect's own first draw seeing that same value after
        // the reseed.
        var seed = Enumerable.Range(0, 100000).First(s =>
        {
            UnityEngine.Random.InitState(s);
            return UnityEngine.Random.Range(0, 101) == roll;
        });
        UnityEngine.Random.InitState(seed);
        var effect = Meteor.GetComponent<ProjectileImpactExplosion>().explosionEffect;
        var log = Game.Capture(() => EffectManager.SimpleEffect(effect, Vector3.zero, Quaternion.identity, true));
        Assert.Equal(posted, log.Contains("sound 1628223241"));
    }
}
