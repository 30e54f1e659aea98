/*
 * Holds the Wwise event IDs for the character's audio. Each ID is passed to
 * AkSoundEngine.PostEvent, or written into an AkEvent trigger list as Prefabs does after casting
 * to int. The numbers must match events in the loaded sound bank: renaming a field changes nothing
 * at runtime, but changing a number changes which event posts.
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
    class Sounds
    {
        public Sounds() { }

        /// <summary>
        /// These are static readonly rather than const, so callers read the values at runtime
        /// instead of compiling the numbers in.
        /// </summary>
        public static readonly uint Play_DBZ_Broly_BM_PROJ_FIRE = 138774938u;
        public static readonly uint Play_DBZ_Broly_Skill = 719813295u;
        public static readonly uint Play_DBZ_Broly_Kill = 849892544u;
        public static readonly uint Play_DBZ_Broly_HeavyDMGGrunt = 900023071u;
        public static readonly uint Play_DBZ_Broly_GR_START = 994274522u;
        public static readonly uint Play_DBZ_Broly_Death = 1131012950u;
        public static readonly uint Play_DBZ_Broly_LightDMGGrunt = 1316871422u;
        public static readonly uint Play_DBZ_Broly_BM_PROJ_HIT = 1628223241u;
        public static readonly uint Play_DBZ_Broly_BM_Fire = 1649943162u;
        public static readonly uint Play_DBZ_Broly_ATKGrunt = 1678111780u;
        public static readonly uint Play_DBZ_Broly_Powerup = 2410957748u;
        public static readonly uint Play_DBZ_Broly_GR_FIRE = 2582106326u;
        public static readonly uint Play_DBZ_Broly_BossKill = 2993290007u;
        public static readonly uint Play_DBZ_Broly_Intro = 3306289462u;
        public static readonly uint Play_DBZ_Broly_Passive = 3399426583u;
        public static readonly uint Play_DBZ_Broly_FinalBossEncounter = 3474272650u;
        public static readonly uint Play_DBZ_Broly_BM_START = 3940999334u;

    }
}
