/*
 * Fire phase of the beam. It sets the fire sound before BeamFire's own setup runs and otherwise
 * leaves the base behaviour unchanged.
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
    class SecondaryFire : BeamFire
    {
        public override void OnEnter()
        {
            beamSFX = Sounds.Play_DBZ_Broly_GR_FIRE;
            base.OnEnter();
        }
    }
}
