/*
 * A chained ki-blast state. Each link fills in ki cost, damage, projectile and muzzle flash, then
 * lets the base sequence fire. State() builds the next link with attackCount raised by one, up to
 * maxAttacks of 8. A speed buff is added on the server for each link and removed when that link
 * exits.
 */
using EntityStates;
using UnityEngine;
using R2API.Networking;
using R2API.Networking.Interfaces;
using UnityEngine.Networking;
using DBZUtils;
using RoR2;

namespace Broly
{
    class KiBlasts : DBZUtils.BaseSequencedKiBlastState
    {
        public float speed = 0.4f;

        public override void OnEnter()
        {
            // Assigned ahead of base.OnEnter, so these values are in place when the base setup
            // runs.
            baseKiCost = 1f;
            baseDamageCoefficient = 1.8f;
            projectilePrefab = DBZUtils.Prefabs.kiBlastProjectileGreenNoTarget;
            muzzleFlashPrefab = DBZUtils.Prefabs.KiBlastMuzzleFlashGreen;
            maxAttacks = 8;
            base.OnEnter();

            // Buff changes run only where NetworkServer.active. OnExit mirrors this with a
            // removal, so each link adds and removes exactly one stack.
            if (NetworkServer.active)
            {
                characterBody.AddBuff(DBZUtils.Prefabs.speedX2Buff);
            }

        }

        protected override void PlayVO()
        {
            base.PlayVO();
            PlayAnimation("FullBody, Override", "KiBlast");
        }

        /// <summary>
        /// Left empty so the base's animation hook plays nothing. The full-body clip is started
        /// from PlayVO instead.
        /// </summary>
        protected override void PlayAnimation()
        {
        }

        protected override DBZUtils.BaseDBZSkillState State()
        {
            KiBlasts nextState = new KiBlasts();
            // Example: a link with attackCount 3 builds a successor with 4. The link that reaches
            // 8 sets the animator trigger in OnExit.
            nextState.attackCount = attackCount + 1;

            return nextState;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        public override void OnExit()
        {
            if (NetworkServer.active)
            {
                characterBody.RemoveBuff(DBZUtils.Prefabs.speedX2Buff);
            }
            
            // Only the link whose count equals maxAttacks sets the animator's "trigger" parameter.
            if (attackCount == maxAttacks)
            {
                animator.SetTrigger("trigger");
            }
            base.OnExit();
        }
    }
}
