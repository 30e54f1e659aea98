/*
 * Declares an internal character class that adds nothing to DBZCharacterMain beyond an empty
 * constructor.
 */
using BepInEx;
using BepInEx.Configuration;
using DBZUtils;
using On.RoR2;
using R2API;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Networking;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.Rendering;

namespace Broly
{
    class CharacterMain : DBZCharacterMain
    {
        /// <summary>
        /// The base class's parameterless constructor still runs implicitly before this empty body.
        /// </summary>
        public CharacterMain()
        {

        }
    }
}
