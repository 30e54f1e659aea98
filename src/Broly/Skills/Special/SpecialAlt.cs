/*
 * Charge state for the alternate special. It reuses Secondary's charge, setting the special's ki
 * cost and skill index 3 before the base setup. Its own check switches to SpecialAltFire at 1.4 s,
 * ahead of the inherited 1.5 s switch to SecondaryFire.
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
    class BaseSpecialAlt: Secondary
    {
        public override void OnEnter()
        {
            if ( skillBehaviour )
            {
                // With no skillBehaviour, baseKiCost keeps whatever value it already had.
                baseKiCost = skillBehaviour.baseSpecialCost;
            }
            chargeSFX = Sounds.Play_DBZ_Broly_GR_START;

            skillIndex = 3;
            base.OnEnter();
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= 1.4f && isAuthority)
                outer.SetNextState(new SpecialAltFire());
        }
    }
}
