/*
 * Fire phase of the alternate special. On top of the base beam, it launches meteors on the
 * authority every 0.4 s along the current aim, with a random upward and sideways offset. A
 * stopwatch accumulates fixed time and resets on each volley, and each volley may also play the
 * projectile fire sound.
 */
using DBZUtils;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace Broly
{
    class SpecialAltFire : BeamFire
    {
        private float bulletDelay = 0.4f;
        private float stopwatch;
        private int projectileCount = 1;
        public override void OnEnter()
        {
            beamSFX = Sounds.Play_DBZ_Broly_GR_FIRE;
            base.OnEnter();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            stopwatch += Time.fixedDeltaTime;

            // Uses the skill behaviour's aim ray when one exists, otherwise the standard aim ray.
            // It is read every tick but used only on volley ticks.
            Ray aimRay = skillBehaviour ? skillBehaviour.aimRay : GetAimRay();
            if (stopwatch >= bulletDelay && isAuthority)
            {
                stopwatch = 0;
                for (int i = 0; i < projectileCount; i++)
                {
                    if (isAuthority)
                    {
                        var aimDirection = aimRay.direction;
                        // The offsets are in world axes, not relative to the aim: up 0 to 1.5,
                        // left 0 to 1, right 0 to 1, so the net x lies between -1 and 1. Example:
                        // aim (0,0,1) with up 1.5, left 0.2 and right 0.7 gives (0.5,1.5,1), about
                        // 53 degrees above horizontal.
                        var up = Vector3.up * UnityEngine.Random.Range(0, 1.5f);
                        var left = Vector3.left * UnityEngine.Random.Range(0, 1f);
                        var right = Vector3.right * UnityEngine.Random.Range(0, 1f);

                        aimDirection = aimDirection + up + left + right;


                        // Launched from the aim ray's origin with the same damage, force and crit
                        // roll as Special's meteors.
                        ProjectileManager.instance.FireProjectile(Prefabs.meteorProjectile, aimRay.origin, Util.QuaternionSafeLookRotation(aimDirection),
                            gameObject, 2 * base.characterBody.damage, 200f, Util.CheckRoll(base.characterBody.crit, base.characterBody.master),
                            DamageColorIndex.Default, null, -1f);
                    }

                }
                // Rolled only on volley ticks on the authority. RangeInt gives 0 to 100, so 11 of
                // 101 values play the sound.
                int randomNum = RoR2Application.rng.RangeInt(0, 101);

                if (randomNum <= 10)
                {
                    AkSoundEngine.PostEvent(Sounds.Play_DBZ_Broly_BM_PROJ_FIRE, base.gameObject);
                }

            }
        }
    }
}
