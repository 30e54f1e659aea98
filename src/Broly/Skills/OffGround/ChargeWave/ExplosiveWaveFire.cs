/*
 * Fire phase of the explosive wave. It only overrides the beam-visual hook, so the base fire state
 * uses the green beam effect.
 */
using DBZUtils;
using EntityStates;
using UnityEngine;
using R2API.Networking;
using R2API.Networking.Interfaces;
using UnityEngine.Networking;

namespace Broly
{
    class ExplosiveWaveFire: AnimEventBeamFire
    {
        protected override void SetBeamVFX()
        {
            beamVFX = DBZUtils.Prefabs.superExplosiveBeamEffectGREEN;
        }
    }
}
