// A small working replacement of DBZUtils, the maker's companion mod that Broly is built on: survivor setup,
// config, hit boxes, ki, skill defs, the survivor catalog with voices and powerup, and blank placeholder prefabs.
// Written from Broly's calls, not from DBZUtils's code.
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using EntityStates;
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DBZUtils
{
    public static class DBZSurvivors
    {
        public static Dictionary<GameObject, TransformMemory> survivorSceneProps = new Dictionary<GameObject, TransformMemory>();

        static DBZSurvivors()
        {
            LanguageAPI.Add("DBZ_MELEE_SKILL_DESCRIPTION", "Punch the enemies in front of you.");
            LanguageAPI.Add("DBZ_POWEREDSHELL_SKILL_NAME", "Powered Shell");
            LanguageAPI.Add("DBZ_POWEREDSHELL_SKILL_DESCRIPTION", "Fire a ki blast.");
            LanguageAPI.Add("DBZ_KICHARGE_NAME", "Ki Charge");
            LanguageAPI.Add("DBZ_KICHARGE_DESCRIPTION", "Charge your ki.");
            LanguageAPI.Add("DBZ_SUPEREXPLOSIVEWAVE_NAME", "Super Explosive Wave");
            LanguageAPI.Add("DBZ_SUPEREXPLOSIVEWAVE_DESCRIPTION", "Charge, then fire a wave of ki forward.");
            LanguageAPI.Add("DBZ_GIGANTICRAGE_SKILL_NAME", "Gigantic Rage");
            LanguageAPI.Add("DBZ_GIGANTICRAGE_SKILL_DESCRIPTION", "Smash everything in front of you.");
            LanguageAPI.Add("KEYWORD_KI", "Ki: this skill costs ki.");
        }

        public class TransformMemory
        {
            public Vector3 position;
        }

        // A body prefab named name + "Body" holding the model, and its survivor, both registered.
        public static CharacterBody SetupNewDBZSurvivor(GameObject model, string name, out SurvivorDef survivorDef)
        {
            var prefab = Utils.NewPrefab(name + "Body");
            var body = prefab.AddComponent<CharacterBody>();
            prefab.AddComponent<HealthComponent>();
            prefab.AddComponent<CharacterMotor>();
            prefab.AddComponent<CameraTargetParams>();
            prefab.AddComponent<SkillLocator>();
            prefab.AddComponent<KiBehaviour>();
            prefab.AddComponent<DBZSkillBehaviour>();
            body.aimOriginTransform = Utils.CreateHitbox("AimOrigin", prefab.transform, Vector3.one).transform;
            body.aimOriginTransform.localPosition = Vector3.up;
            var modelLocator = prefab.AddComponent<ModelLocator>();
            modelLocator.modelBaseTransform = Utils.CreateHitbox("ModelBase", prefab.transform, Vector3.one).transform;
            model.transform.SetParent(modelLocator.modelBaseTransform);
            modelLocator.modelTransform = model.transform;
            if (!model.GetComponent<Animator>())
            {
                model.AddComponent<Animator>();
            }
            AddStateMachine(prefab, "Body", typeof(DBZCharacterMain));
            AddStateMachine(prefab, "Weapon", typeof(Idle));
            AddStateMachine(prefab, "NoMovement", typeof(Idle));
            AddStateMachine(prefab, "Idle1", typeof(Idle));
            survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.bodyPrefab = prefab;
            ContentAddition.AddBody(prefab);
            ContentAddition.AddSurvivorDef(survivorDef);
            return body;
        }

        static void AddStateMachine(GameObject prefab, string customName, Type state)
        {
            var machine = prefab.AddComponent<EntityStateMachine>();
            machine.customName = customName;
            machine.initialStateType = machine.mainStateType = new SerializableEntityStateType(state);
        }
    }

    public static class Utils
    {
        public static ConfigFile CreateConfig(CharacterBody body)
        {
            return new ConfigFile(Path.Combine(Paths.ConfigPath, body.name + ".cfg"), true);
        }

        public static GameObject CreateHitbox(string name, Transform parent, Vector3 scale)
        {
            var hitbox = new GameObject(name);
            hitbox.transform.SetParent(parent);
            hitbox.transform.localScale = scale;
            return hitbox;
        }

        public static GameObject RemoveDither(GameObject model, string name)
        {
            return PrefabAPI.InstantiateClone(model, name, false);
        }

        public static void RegisterEffect(GameObject effect, float duration)
        {
            effect.AddComponent<DestroyOnTimer>().duration = duration;
        }

        internal static GameObject NewPrefab(string name)
        {
            var empty = new GameObject(name);
            var prefab = PrefabAPI.InstantiateClone(empty, name, true);
            Object.Destroy(empty);
            return prefab;
        }
    }

    public class DBZSurvivorDef : ScriptableObject
    {
        public enum VFXColor
        {
            Null,
            Green
        }

        public uint attackVO, bossEncounterVO, bossKillVO, heavyHitVO, killVO, lightHitVO, skillVO, deathVO;
        public VFXColor vfxColor;
        public ConfigFile config;
        public List<string> powerupBodyList;
        public PowerupMemory memory;

        public class PowerupMemory
        {
            public float spentKiCoefficient, baseKillCoefficient, regularKillCoefficient, eliteKillCoefficient, bossKillCoefficient, baseItemCoefficient,
                whiteItemCoefficient, greenItemCoefficient, bossItemCoefficient, redItemCoefficient, lunarItemMaxCoefficient, moddedTierItemCoefficient,
                baseDamageDealtCoefficient, baseDamageTakenCoefficient, bonusBasedOnRequiredKills;
            public int requiredKillsForBonus;
        }
    }

    // Each DBZ survivor's def by body name token; plays its voices when their moments come and feeds its powerup bar with kills.
    public static class DBZSurvivorCatalog
    {
        static readonly Dictionary<string, DBZSurvivorDef> defs = new Dictionary<string, DBZSurvivorDef>();

        static DBZSurvivorCatalog()
        {
            On.RoR2.HealthComponent.TakeDamage += OnTakeDamage;
            GlobalEventManager.onCharacterDeathGlobal += OnCharacterDeath;
        }

        public static void AddDBZSurvivorDef(string bodyNameToken, DBZSurvivorDef survivorDef)
        {
            defs[bodyNameToken] = survivorDef;
        }

        public static DBZSurvivorDef Find(CharacterBody body)
        {
            DBZSurvivorDef survivorDef = null;
            if (body)
            {
                defs.TryGetValue(body.baseNameToken ?? "", out survivorDef);
            }
            return survivorDef;
        }

        public static void PlayVoice(CharacterBody body, Func<DBZSurvivorDef, uint> voice)
        {
            var survivorDef = Find(body);
            if (survivorDef)
            {
                AkSoundEngine.PostEvent(voice(survivorDef), body.gameObject);
            }
        }

        static void OnTakeDamage(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo)
        {
            var before = self.health;
            orig(self, damageInfo);
            var taken = before - self.health;
            if (taken > 0f && self.alive)
            {
                PlayVoice(self.body, d => taken >= self.fullHealth * 0.2f ? d.heavyHitVO : d.lightHitVO);
            }
        }

        static void OnCharacterDeath(DamageReport report)
        {
            var victim = report.victimBody;
            PlayVoice(victim, d => d.deathVO);
            PlayVoice(report.attackerBody, d => victim.isChampion ? d.bossKillVO : d.killVO);
            var kiBehaviour = report.attackerBody ? report.attackerBody.GetComponent<KiBehaviour>() : null;
            if (kiBehaviour)
            {
                kiBehaviour.AddPowerup(m => m.baseKillCoefficient * (victim.isChampion ? m.bossKillCoefficient : victim.isElite ? m.eliteKillCoefficient : m.regularKillCoefficient));
            }
        }
    }

    // Ki up to maxKiValue, passive regen, and the powerup bar that turns the body into the next of its powerupBodyList when full.
    public class KiBehaviour : MonoBehaviour
    {
        public float ki, maxKiValue = 1f, passiveRegenValue = 0.02f, powerup;
        public bool passiveRegen, hasPowerup;

        void Awake()
        {
            ki = maxKiValue;
        }

        void FixedUpdate()
        {
            if (passiveRegen)
            {
                ki = Math.Min(maxKiValue, ki + passiveRegenValue * Time.fixedDeltaTime);
            }
            var survivorDef = DBZSurvivorCatalog.Find(GetComponent<CharacterBody>());
            if (hasPowerup && powerup >= 1f && survivorDef && survivorDef.powerupBodyList != null)
            {
                var next = survivorDef.powerupBodyList.IndexOf(gameObject.name) + 1;
                if (next > 0 && next < survivorDef.powerupBodyList.Count)
                {
                    powerup = 0f;
                    GetComponent<CharacterBody>().master.TransformBody(survivorDef.powerupBodyList[next]);
                }
            }
        }

        public void SpendKi(float amount)
        {
            ki -= amount;
            AddPowerup(m => amount * m.spentKiCoefficient);
        }

        public void AddPowerup(Func<DBZSurvivorDef.PowerupMemory, float> gain)
        {
            var survivorDef = DBZSurvivorCatalog.Find(GetComponent<CharacterBody>());
            if (hasPowerup && survivorDef && survivorDef.memory != null)
            {
                powerup += gain(survivorDef.memory);
            }
        }
    }

    // kiCost is the ki a skill needs to start; the ki charge skill is ready while ki is not full.
    public class DBZSkillDef : SkillDef
    {
        public float kiCost;
        public bool isKiCharge;
        public string[] newKeywordTokens = { "KEYWORD_KI" };

        public override bool IsReady(GenericSkill skillSlot)
        {
            var ki = skillSlot.GetComponent<KiBehaviour>();
            var skillBehaviour = skillSlot.GetComponent<DBZSkillBehaviour>();
            return base.IsReady(skillSlot) && (!skillBehaviour || skillBehaviour.CanExecute(skillSlot))
                && (!ki || (isKiCharge ? ki.ki < ki.maxKiValue : ki.ki >= kiCost));
        }
    }

    public class DBZSkillBehaviour : MonoBehaviour
    {
        public float baseSpecialCost = 1f;
        int executableSkill = -1;

        public Ray aimRay => new Ray(GetComponent<CharacterBody>().aimOriginTransform.position, transform.forward);

        // Only slot n (0 primary .. 3 special) may start, or every slot for -1.
        public void SetExecutableSkills(int slot)
        {
            executableSkill = slot;
        }

        public bool CanExecute(GenericSkill skill)
        {
            return executableSkill < 0 || GetComponent<SkillLocator>().GetSkillByIndex(executableSkill) == skill;
        }
    }

    public static class SkillLocatorExtension
    {
        public static GenericSkill GetSkillByIndex(this SkillLocator skillLocator, int index)
        {
            return new[] { skillLocator.primary, skillLocator.secondary, skillLocator.utility, skillLocator.special }[index];
        }
    }

    // Swaps the special slot to the next skill of specialSkillDefList when the player asks.
    public class SkillSwitchBehaviour : MonoBehaviour
    {
        public List<SkillDef> specialSkillDefList;
        int index;

        public void SwitchSkill()
        {
            index = (index + 1) % specialSkillDefList.Count;
            GetComponent<SkillLocator>().special.SetBaseSkill(specialSkillDefList[index]);
            Debug.Log("[" + gameObject.name + "] special is now " + Language.GetString(specialSkillDefList[index].skillNameToken));
        }
    }

    // Moves its projectile forward, turned toward the target finder's target when there is one.
    public class MoveTowardsTarget : MonoBehaviour
    {
        public float speed = 4f;

        void FixedUpdate()
        {
            var finder = GetComponent<ProjectileDirectionalTargetFinder>();
            if (finder && finder.target)
            {
                transform.rotation = Quaternion.LookRotation(finder.target.position - transform.position);
            }
            transform.position += transform.forward * speed * Time.fixedDeltaTime;
        }
    }

    // The aim indicator is drawn by the game's renderer; nothing of it runs here.
    public class DBZAimIndicator : MonoBehaviour
    {
    }

    // Blank placeholders for DBZUtils's icons, effects, ki blast and buff, made once and registered.
    public static class Prefabs
    {
        public static Sprite poweredShellIcon = new Sprite(), superexplosivewaveGREEN = new Sprite(), lightgrenadeGREEN = new Sprite();
        public static GameObject orbFXGreen = Effect("OrbFXGreen"), superExplosiveWaveChargeEffectGREEN = Effect("SuperExplosiveWaveChargeEffectGREEN"),
            superExplosiveBeamEffectGREEN = Effect("SuperExplosiveBeamEffectGREEN"), KiBlastMuzzleFlashGreen = Effect("KiBlastMuzzleFlashGreen");
        public static GameObject kiBlastProjectileGreenNoTarget = KiBlast("KiBlastProjectileGreenNoTarget");
        public static BuffDef speedX2Buff = ScriptableObject.CreateInstance<BuffDef>();

        static Prefabs()
        {
            speedX2Buff.name = "speedX2";
            ContentAddition.AddBuffDef(speedX2Buff);
        }

        static GameObject Effect(string name)
        {
            var effect = Utils.NewPrefab(name);
            Utils.RegisterEffect(effect, 1f);
            return effect;
        }

        static GameObject KiBlast(string name)
        {
            var projectile = Utils.NewPrefab(name);
            projectile.AddComponent<ProjectileController>();
            projectile.AddComponent<ProjectileImpactExplosion>().blastRadius = 2f;
            projectile.AddComponent<MoveTowardsTarget>().speed = 30f;
            ContentAddition.AddProjectile(projectile);
            return projectile;
        }
    }
}
