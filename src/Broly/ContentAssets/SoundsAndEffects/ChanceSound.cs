/*
 * Plays the meteor hit sound on roughly one spawn in ten, rolled once when the object starts.
 */
using RoR2;
using UnityEngine;
using System;
using System.Security.Permissions;

namespace Broly
{
  class ChanceSound: MonoBehaviour
    {

         void Start()
        {
            // The integer Range excludes its maximum, so this yields 0 to 100. "chance <= 10"
            // passes 11 of those 101 values, about 10.9%.
            int chance = UnityEngine.Random.Range(0, 101);

            if(chance <= 10)
            {
                AkSoundEngine.PostEvent(Sounds.Play_DBZ_Broly_BM_PROJ_HIT, base.gameObject);
            }
        }
    }
}
