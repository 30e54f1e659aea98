/*
 * Charge phase of the explosive wave. It swaps in the green charge effect after the base setup,
 * then hands off to ExplosiveWaveFire when the base calls SetNextState.
 */
using DBZUtils;
using EntityStates;
using RoR2;
using UnityEngine;

namespace Broly
{
    class ExplosiveWave : AnimEventBeam
    {
        public override void OnEnter()
        {
            base.OnEnter();
            chargeEffectPrefab = DBZUtils.Prefabs.superExplosiveWaveChargeEffectGREEN;

        }
        protected override void SetNextState()
        {
            outer.SetNextState(new ExplosiveWaveFire());
        }

    }
}
