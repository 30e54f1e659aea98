/*
 * Builds, at load time, a hidden buff and the three linked prefabs behind the meteor projectile,
 * then registers them with the game's content lists. Special and SpecialAltFire read
 * meteorProjectile straight from this class, so CreatePrefabs has to have run before either fires.
 * The impact effect is cloned first and the ghost second because the projectile clone is then
 * wired to both of them. The static fields hold these clones for the rest of the session.
 */
using DBZUtils;
using R2API;
using R2API.Networking;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Broly
{
    class Prefabs
    {
        internal static GameObject meteorProjectile;
        internal static GameObject meteorProjectileGhost;
        internal static GameObject meteorProjectileImpactEffect;

        internal static BuffDef deathRegen { get; set; }
        internal static void CreatePrefabs()
        {
            // A hidden, non-stacking, non-debuff buff with no icon. Registering it through
            // ContentAddition gives it a buff index, so bodies can carry it.
            deathRegen = ScriptableObject.CreateInstance<BuffDef>();
            deathRegen.name = "e";
            deathRegen.iconSprite = null;
            deathRegen.buffColor = Color.white;
            deathRegen.canStack = false;
            deathRegen.isDebuff = false;
            deathRegen.eliteDef = null;
            deathRegen.isHidden = true;

            ContentAddition.AddBuffDef(deathRegen);

            //ELECTRIC WORM SEEKER
            
            meteorProjectileImpactEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/GreaterWisp/OmniExplosionVFXGreaterWisp.prefab").WaitForCompletion(), "BrolyBlasterMeteorProjectileImpactEffect", false);
            // Each spawned copy of this explosion gets a ChanceSound, so every impact rolls its
            // own hit sound. The clone is then handed to the shared effect-registration helper.
            meteorProjectileImpactEffect.AddComponent<ChanceSound>();
            Utils.RegisterEffect(meteorProjectileImpactEffect, 2f);



            // The ghost is the visual that follows the projectile. Its clone is not registered for
            // networking (false); only the projectile below is.
            meteorProjectileGhost = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/ElectricWorm/ElectricWormSeekerGhost.prefab").WaitForCompletion(), "BrolyBlasterMeteorProjectileGhost", false);
            meteorProjectileGhost.GetComponentInChildren<TrailRenderer>().startColor = Color.green;

            

            // Cloned with network registration on (true), so the projectile can be spawned and
            // replicated as a networked object.
            meteorProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/ElectricWorm/ElectricWormSeekerProjectile.prefab").WaitForCompletion(), "BrolyBlasterMeteorProjectile", true);
            meteorProjectile.GetComponent<ProjectileController>().ghostPrefab = meteorProjectileGhost;
            meteorProjectile.GetComponent<ProjectileImpactExplosion>().explosionEffect = meteorProjectileImpactEffect;
            // The same cloned effect is used for both explosion and impact, so either path plays
            // it and its chance sound.
            meteorProjectile.GetComponent<ProjectileImpactExplosion>().impactEffect = meteorProjectileImpactEffect;
            // Overwrites the first Wwise trigger on the cloned AkEvent with the fire event. This
            // relies on the source prefab's list having at least one entry.
            meteorProjectile.GetComponent<AkEvent>().triggerList[0] = (int)Sounds.Play_DBZ_Broly_BM_PROJ_FIRE;
          
            var projectileSteerTowardTarget = meteorProjectile.GetComponent<ProjectileSteerTowardTarget>();
            projectileSteerTowardTarget.enabled = true;
            projectileSteerTowardTarget.rotationSpeed = 90;
            
            // A target is searched every 0.1 s within 30 units and a 60-degree cone. The steer
            // component turns the projectile toward it at 90 degrees per second, and
            // MoveTowardsTarget is added on top.
            var projectileDirectionalTargetFinder = meteorProjectile.GetComponent<ProjectileDirectionalTargetFinder>();
            projectileDirectionalTargetFinder.enabled = true;
            projectileDirectionalTargetFinder.lookRange = 30f;
            projectileDirectionalTargetFinder.lookCone = 60f;
            projectileDirectionalTargetFinder.targetSearchInterval = 0.1f;
            projectileDirectionalTargetFinder.searchTimer = 1f;
            meteorProjectile.AddComponent<MoveTowardsTarget>();
            
            ContentAddition.AddProjectile(meteorProjectile);
        }
    }
}
