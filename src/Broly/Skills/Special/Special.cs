/*
 * A channelled special that roots the body for four seconds inside a large sphere and sprays
 * meteor projectiles. OnEnter limits executable skills, requests the aura camera, starts the
 * animation and sounds, and spawns the sphere. FixedUpdate zeroes velocity and fires a burst every
 * 0.05 s on the authority. OnExit undoes the setup in turn: it releases the skill limit, destroys
 * the sphere and disposes the camera request.
 */
using System;

using EntityStates;
using UnityEngine;
using UnityEngine.AddressableAssets;
using R2API.Networking;
using R2API.Networking.Interfaces;
using UnityEngine.Networking;
using DBZUtils;
using RoR2.Projectile;
using RoR2;

namespace Broly
{
    class Special : BaseDBZSkillState
    {
        private float duration = 4f;
        /// <summary>
        /// Made with CreatePrimitive, so it is a local object with no network identity, created on
        /// whichever instance runs OnEnter.
        /// </summary>
        public GameObject shieldInstance;
        private float stopwatch;
        private int projectileCount = 3;
        public bool consumeKi = true;
        /// <summary>
        /// Kept so that OnExit can dispose of this request.
        /// </summary>
        private CameraTargetParams.AimRequest request;

        public override void OnEnter()
        {
            base.OnEnter();

            if (skillBehaviour && kiBehaviour)
            {
                // Skill index 3 matches the skillIndex that BaseSpecialAlt uses for the special.
                // OnExit calls this again with -1.
                skillBehaviour.SetExecutableSkills(3);
            }

            if (cameraTargetParams)
            {
                request = cameraTargetParams.RequestAimType(CameraTargetParams.AimType.Aura);
            }

            PlayAnimation("FullBody, Override", "Blaster_Meteor", "Special", duration);

            AkSoundEngine.PostEvent(Sounds.Play_DBZ_Broly_Skill, base.gameObject);
            AkSoundEngine.PostEvent(Sounds.Play_DBZ_Broly_BM_START, base.gameObject);
            AkSoundEngine.PostEvent(Sounds.Play_DBZ_Broly_BM_Fire, base.gameObject);
            EffectManager.SimpleMuzzleFlash(DBZUtils.Prefabs.orbFXGreen, gameObject, "collider", false);
            // A unit sphere scaled by 12 is 12 units across. It is placed once at the body's
            // position and never moved, while the body is held still by the zeroed velocity.
            shieldInstance = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            shieldInstance.layer = LayerIndex.projectile.intVal;
            shieldInstance.transform.localScale = Vector3.one * 12;
            shieldInstance.GetComponent<Renderer>().material = Addressables.LoadAssetAsync<Material>("RoR2/DLC1/GameModes/InfiniteTowerRun/InfiniteTowerAssets/matDistantPlanetShieldBackdrop.mat").WaitForCompletion();

            shieldInstance.transform.position = transform.position;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (characterMotor)
            {
                // Zeroing velocity every tick holds the body in place for the whole channel.
                characterMotor.velocity = Vector3.zero;
            }
            
            stopwatch += Time.fixedDeltaTime;
            // The stopwatch resets to 0 rather than carrying its remainder. That gives at most
            // about 80 bursts of 3 over four seconds, up to about 240 meteors.
            if ( stopwatch >= 0.05f)
            {
                stopwatch = 0;
                // This sound roll runs on every instance, not just the authority, using Unity's
                // random. 11 of the 101 values from 0 to 100 play the sound.
                int randomNum = UnityEngine.Random.Range(0, 101);
                if (randomNum <= 10)
                {
                    AkSoundEngine.PostEvent(Sounds.Play_DBZ_Broly_BM_PROJ_FIRE, base.gameObject);
                }
                if (isAuthority)
                {
                    Fire();
                }
            }

            // Only the authority ends the state, once fixedAge reaches the 4-second duration.
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }

        }

        private void Fire()
        {
            for ( int i = 0; i < projectileCount; i++)
            {
                // The world vector (1,1,1) is rotated by a whole-degree yaw from 0 to 359. Every
                // meteor therefore leaves at the same upward tilt of about 35 degrees, and only
                // its heading varies.
                var direction = UnityEngine.Quaternion.AngleAxis(RoR2Application.rng.RangeInt(0, 360), Vector3.up) * Vector3.one;
                if (isAuthority)
                {
                    // Damage is twice the body's damage stat with a force of 200. Crit is rolled
                    // separately for each meteor from the body's crit chance.
                    ProjectileManager.instance.FireProjectile(Prefabs.meteorProjectile, base.characterBody.corePosition, Util.QuaternionSafeLookRotation(direction),
                    gameObject, 2 * base.characterBody.damage, 200f, Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                    DamageColorIndex.Default, null, -1f);
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();        
            if (skillBehaviour)
            {
                skillBehaviour.SetExecutableSkills(-1);
            }

            // Unity's bool conversion skips a sphere that has already been destroyed.
            if (shieldInstance )
            {
                Destroy(shieldInstance);
            }

            if (cameraTargetParams)
            {
                // Guarded by the same cameraTargetParams check that made the request in OnEnter.
                request.Dispose();
            }

        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
