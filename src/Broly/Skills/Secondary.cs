/*
 * Charge state for the beam. It sets a 99-second duration and the charge sound before the base
 * setup, then, on the authority, switches to SecondaryFire once 1.5 seconds have passed, so the
 * fixed timer rather than the duration ends the charge. It can only be interrupted at Skill
 * priority or higher.
 */
using DBZUtils;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace Broly
{
    class Secondary : BeamBaseState
    {
        public override void OnEnter()
        {
            duration = 99f;
            chargeSFX = Sounds.Play_DBZ_Broly_GR_START;
            base.OnEnter();
        }

        
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            
            if (fixedAge >= 1.5f && isAuthority)
                outer.SetNextState(new SecondaryFire());

        }
        public override void OnExit()
        {
            base.OnExit();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Skill;
        }
    }
}
