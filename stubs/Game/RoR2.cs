// Stand-in for Risk of Rain 2 (RoR2, RoR2.Skills, RoR2.Projectile, RoR2.Networking, EntityStates): plain bodies,
// health, buffs, state machines, skills, projectiles and effects, only what Broly and the DBZUtils replacement use.
// Each thing a player would notice is logged. Not the game's code.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.Skills;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public enum HullClassification
    {
        Human
    }

    public enum DamageColorIndex
    {
        Default
    }

    public struct ProcChainMask
    {
    }

    public class DamageInfo
    {
        public float damage;
        public GameObject attacker;
    }

    public class DamageReport
    {
        public CharacterBody victimBody, attackerBody;
    }

    public static class GlobalEventManager
    {
        public static event Action<DamageReport> onCharacterDeathGlobal;

        internal static void OnCharacterDeath(DamageReport report)
        {
            onCharacterDeathGlobal?.Invoke(report);
        }
    }

    public class BuffDef : ScriptableObject
    {
        public Sprite iconSprite;
        public Color buffColor;
        public bool canStack, isDebuff, isHidden;
        public EliteDef eliteDef;
    }

    public class EliteDef : ScriptableObject
    {
    }

    public static class RoR2Content
    {
        public static class Buffs
        {
            public static readonly BuffDef Immune = new BuffDef { name = "Immune" };
        }
    }

    public class CharacterBody : MonoBehaviour
    {
        [Flags]
        public enum BodyFlags
        {
            None = 0,
            ImmuneToExecutes = 1
        }

        static readonly List<CharacterBody> instances = new List<CharacterBody>();

        public string baseNameToken, subtitleNameToken;
        public BodyFlags bodyFlags;
        public bool rootMotionInMainState, wasLucky, hideCrosshair, isChampion, isElite;
        public float mainRootSpeed, baseMaxHealth, levelMaxHealth, baseRegen, levelRegen, baseMaxShield, levelMaxShield, baseMoveSpeed, levelMoveSpeed,
            baseAcceleration, baseJumpPower, levelJumpPower, baseDamage, levelDamage, baseAttackSpeed, levelAttackSpeed, baseCrit, levelCrit, baseArmor, levelArmor,
            sprintingSpeedMultiplier;
        public int baseJumpCount;
        public HullClassification hullClassification;
        public Texture portraitIcon;
        public GameObject currentVehicle;
        public uint skinIndex;
        public Color bodyColor;
        public Transform aimOriginTransform;
        public CharacterMaster master;
        public readonly List<BuffDef> activeBuffsList = new List<BuffDef>();
        readonly Dictionary<BuffDef, float> buffTimers = new Dictionary<BuffDef, float>();

        // Level 1 stats.
        public float maxHealth => baseMaxHealth;
        public float damage => baseDamage;
        public float crit => baseCrit;
        public float armor => baseArmor;
        public Vector3 corePosition => transform.position;
        public HealthComponent healthComponent => GetComponent<HealthComponent>();

        public static List<CharacterBody> readOnlyInstancesList
        {
            get
            {
                instances.RemoveAll(b => !b || !b.gameObject.live);
                return instances;
            }
        }

        void Awake()
        {
            instances.Add(this);
        }

        void FixedUpdate()
        {
            foreach (var buff in buffTimers.Keys.ToList())
            {
                buffTimers[buff] -= Time.fixedDeltaTime;
                if (buffTimers[buff] <= 0f)
                {
                    buffTimers.Remove(buff);
                    RemoveBuff(buff);
                }
            }
        }

        public bool HasBuff(BuffDef buffDef) => activeBuffsList.Contains(buffDef);

        public void AddBuff(BuffDef buffDef)
        {
            // A repeated AddBuff puts another copy in the list and canStack is not consulted,
            // while the game keeps a count for each buff and caps buffs that cannot stack at one.
            activeBuffsList.Add(buffDef);
            Debug.Log("[" + gameObject.name + "] buff " + buffDef.name + " added");
        }

        public void RemoveBuff(BuffDef buffDef)
        {
            if (activeBuffsList.Remove(buffDef))
            {
                Debug.Log("[" + gameObject.name + "] buff " + buffDef.name + " removed");
            }
        }

        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            if (!buffTimers.ContainsKey(buffDef))
            {
                AddBuff(buffDef);
            }
            buffTimers[buffDef] = duration;
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health;
        public CharacterBody body;

        public float fullHealth => body.maxHealth;
        public float combinedHealth => health;
        public bool alive => health > 0f;

        void Awake()
        {
            body = GetComponent<CharacterBody>();
            health = fullHealth;
        }

        public void TakeDamage(DamageInfo damageInfo)
        {
            On.RoR2.HealthComponent.Run(this, damageInfo, 0);
        }

        internal void TakeDamageOriginal(DamageInfo damageInfo)
        {
            if (!alive)
            {
                return;
            }
            if (body.HasBuff(RoR2Content.Buffs.Immune))
            {
                Debug.Log("[" + gameObject.name + "] immune to " + damageInfo.damage + " damage");
                return;
            }
            // Damage is taken in full; armor, which lowers incoming damage in the game, is not
            // applied here.
            health = Math.Max(0f, health - damageInfo.damage);
            Debug.Log("[" + gameObject.name + "] took " + damageInfo.damage + " damage (" + health + "/" + fullHealth + ")");
            if (!alive)
            {
                var attacker = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
                Debug.Log("[" + gameObject.name + "] died" + (attacker ? ", killed by " + attacker.gameObject.name : ""));
                GlobalEventManager.OnCharacterDeath(new DamageReport { victimBody = body, attackerBody = attacker });
            }
        }

        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
        {
            var before = health;
            health = Math.Min(fullHealth, health + amount);
            Debug.Log("[" + gameObject.name + "] healed " + amount + " (" + health + "/" + fullHealth + ")");
            return health - before;
        }
    }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        CharacterBody body;

        public CharacterBody GetBody() => body;

        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            body = Object.Instantiate(bodyPrefab, position, rotation).GetComponent<CharacterBody>();
            body.master = this;
            return body;
        }

        public void TransformBody(string bodyName)
        {
            var old = body;
            bodyPrefab = R2API.ContentAddition.bodyPrefabs.FindLast(p => p.name == bodyName);
            Object.Destroy(old.gameObject);
            Debug.Log("[" + old.gameObject.name + "] transforms into " + bodyName);
            SpawnBody(old.transform.position, old.transform.rotation);
        }
    }

    public class CharacterMotor : MonoBehaviour
    {
        public Vector3 velocity;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelBaseTransform, modelTransform;
    }

    public class CameraTargetParams : MonoBehaviour
    {
        public enum AimType
        {
            Standard,
            Aura
        }

        public AimType aimType;

        public AimRequest RequestAimType(AimType type)
        {
            aimType = type;
            return new AimRequest { owner = this };
        }

        public class AimRequest : IDisposable
        {
            internal CameraTargetParams owner;

            public void Dispose()
            {
                owner.aimType = AimType.Standard;
            }
        }
    }

    public class SurvivorDef : ScriptableObject
    {
        public GameObject bodyPrefab, displayPrefab;
        public Color primaryColor;
        public float desiredSortPosition;
        public bool hidden;
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary, secondary, utility, special;
        public PassiveSkill passiveSkill;

        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken, skillDescriptionToken;
            public Sprite icon;
        }
    }

    public class GenericSkill : MonoBehaviour
    {
        [SerializeField]
        SkillFamily _skillFamily;
        SkillDef baseSkill;

        public SkillFamily skillFamily => _skillFamily;
        public SkillDef skillDef => baseSkill ?? _skillFamily.variants[0].skillDef;
        public EntityStateMachine stateMachine => EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName);

        public void SetBaseSkill(SkillDef skillDef)
        {
            baseSkill = skillDef;
        }

        public bool ExecuteIfReady()
        {
            if (!skillDef.IsReady(this))
            {
                return false;
            }
            skillDef.OnExecute(this);
            return true;
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType, mainStateType;
        EntityState nextState;

        public EntityState state { get; private set; }

        void Start()
        {
            SetState((initialStateType.stateType != null ? initialStateType : mainStateType).Instantiate());
        }

        void FixedUpdate()
        {
            if (nextState != null)
            {
                var next = nextState;
                nextState = null;
                SetState(next);
            }
            state?.FixedUpdate();
        }

        void SetState(EntityState newState)
        {
            state?.OnExit();
            state = newState;
            newState.outer = this;
            Debug.Log("[" + gameObject.name + "] " + customName + ": " + newState.GetType().Name);
            newState.OnEnter();
        }

        public void SetNextState(EntityState newNextState)
        {
            nextState = newNextState;
        }

        public void SetNextStateToMain()
        {
            SetNextState(mainStateType.Instantiate());
        }

        public void SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            if ((nextState ?? state).GetMinimumInterruptPriority() <= interruptPriority)
            {
                SetNextState(newNextState);
            }
        }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            return gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);
        }
    }

    public static class ViewablesCatalog
    {
        public class Node
        {
            public Node(string name, bool isFolder, Node parent = null)
            {
            }
        }
    }

    public struct LayerIndex
    {
        public int intVal;

        public static readonly LayerIndex projectile = new LayerIndex { intVal = 13 };
    }

    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration;
        float age;

        void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age >= duration)
            {
                Object.Destroy(gameObject);
            }
        }
    }

    public static class EffectManager
    {
        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            // muzzleName is ignored and the effect appears at the object's position, where the
            // game places it at the named muzzle child.
            SimpleEffect(effectPrefab, obj.transform.position, Quaternion.identity, transmit);
        }

        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit)
        {
            Debug.Log("effect " + effectPrefab.name + " at " + position);
            Object.Instantiate(effectPrefab, position, rotation);
        }
    }

    // The one damage primitive: every living body but the attacker within radius of position is hit.
    public class BlastAttack
    {
        public GameObject attacker;
        public Vector3 position;
        public float radius, baseDamage;
        public bool crit;

        public void Fire()
        {
            foreach (var body in CharacterBody.readOnlyInstancesList.ToList())
            {
                // No team filter or distance falloff applies, where the game's BlastAttack skips
                // bodies on the attacker's team and can scale damage by distance.
                if (body.gameObject != attacker && body.healthComponent.alive && Vector3.Distance(body.corePosition, position) <= radius)
                {
                    body.healthComponent.TakeDamage(new DamageInfo { damage = crit ? baseDamage * 2f : baseDamage, attacker = attacker });
                }
            }
        }
    }

    public static class Util
    {
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
        {
            return forward.magnitude > 0f ? Quaternion.LookRotation(forward) : Quaternion.identity;
        }

        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster = null)
        {
            // effectOriginMaster is ignored, so luck never changes the roll as it does in the
            // game.
            return UnityEngine.Random.Range(0f, 100f) < percentChance;
        }
    }

    public class Xoroshiro128Plus
    {
        /// <summary>
        /// Backed by an unseeded System.Random, where the game's class implements xoroshiro128+ and
        /// takes a seed.
        /// </summary>
        readonly System.Random random = new System.Random();

        public int RangeInt(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class RoR2Application
    {
        public static readonly Xoroshiro128Plus rng = new Xoroshiro128Plus();
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static string GetString(string token)
        {
            string text;
            return token != null && strings.TryGetValue(token, out text) ? text : token;
        }
    }
}

namespace RoR2.Networking
{
    public class NetworkManagerSystem
    {
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string activationStateMachineName, skillName, skillNameToken, skillDescriptionToken;
        public SerializableEntityStateType activationState;
        public int baseMaxStock, rechargeStock, requiredStock, stockToConsume;
        public float baseRechargeInterval;
        public bool beginSkillCooldownOnSkillEnd, canceledFromSprinting, fullRestockOnAssign, isCombatSkill, mustKeyPress, cancelSprintingOnActivation;
        public InterruptPriority interruptPriority;
        public Sprite icon;
        public string[] keywordTokens;

        /// <summary>
        /// Always ready here: stock and recharge are not tracked, while the game's SkillDef checks
        /// the slot's remaining stock.
        /// </summary>
        public virtual bool IsReady(GenericSkill skillSlot) => true;

        /// <summary>
        /// Consumes no stock and starts no cooldown, unlike the game's OnExecute.
        /// </summary>
        public virtual void OnExecute(GenericSkill skillSlot)
        {
            var state = activationState.Instantiate();
            var skillState = state as BaseSkillState;
            if (skillState != null)
            {
                skillState.activatorSkillSlot = skillSlot;
            }
            skillSlot.stateMachine.SetInterruptState(state, interruptPriority);
        }
    }

    public class SkillFamily : ScriptableObject
    {
        public Variant[] variants;

        public struct Variant
        {
            public SkillDef skillDef;
            public ViewablesCatalog.Node viewableNode;
        }
    }
}

namespace RoR2.Projectile
{
    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit,
            DamageColorIndex damageColorIndex, GameObject target, float speedOverride)
        {
            Debug.Log("[" + owner.name + "] fired " + prefab.name + " (damage " + damage + ")");
            var controller = Object.Instantiate(prefab, position, rotation).GetComponent<ProjectileController>();
            controller.owner = owner;
            controller.damage = damage;
            controller.crit = crit;
        }
    }

    // The stand-in keeps the owner's damage and crit here, where the game has a ProjectileDamage.
    public class ProjectileController : MonoBehaviour
    {
        public GameObject ghostPrefab, owner;
        public float damage;
        public bool crit;
    }

    public class ProjectileImpactExplosion : MonoBehaviour
    {
        public GameObject explosionEffect, impactEffect;
        public float blastRadius = 4f, lifetime = 5f;
        float age;

        void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            var controller = GetComponent<ProjectileController>();
            var position = transform.position;
            // Explodes when any living body other than the owner comes within 1.5 units, or when
            // the lifetime runs out, whereas the game's component explodes on collision.
            if (age >= lifetime || CharacterBody.readOnlyInstancesList.Exists(b => b.gameObject != controller.owner && b.healthComponent.alive && Vector3.Distance(b.corePosition, position) <= 1.5f))
            {
                Debug.Log(gameObject.name + " exploded at " + position);
                new BlastAttack { attacker = controller.owner, position = position, radius = blastRadius, baseDamage = controller.damage, crit = controller.crit }.Fire();
                if (explosionEffect)
                {
                    EffectManager.SimpleEffect(explosionEffect, position, transform.rotation, true);
                }
                Object.Destroy(gameObject);
            }
        }
    }

    public class ProjectileSteerTowardTarget : MonoBehaviour
    {
        /// <summary>
        /// Has only the speed field; nothing here turns the projectile toward a target as the
        /// game's component does.
        /// </summary>
        public float rotationSpeed;
    }

    // Finds the nearest living body within lookRange and lookCone of the projectile's forward; the stand-in keeps it here.
    public class ProjectileDirectionalTargetFinder : MonoBehaviour
    {
        public float lookRange, lookCone, targetSearchInterval, searchTimer;

        public Transform target { get; private set; }

        void FixedUpdate()
        {
            searchTimer -= Time.fixedDeltaTime;
            if (target || searchTimer > 0f)
            {
                return;
            }
            searchTimer += targetSearchInterval;
            var owner = GetComponent<ProjectileController>().owner;
            var position = transform.position;
            var found = CharacterBody.readOnlyInstancesList
                .Where(b => b.gameObject != owner && b.healthComponent.alive && Vector3.Distance(b.corePosition, position) <= lookRange && Vector3.Angle(transform.forward, b.corePosition - position) <= lookCone)
                .OrderBy(b => Vector3.Distance(b.corePosition, position)).FirstOrDefault();
            target = found ? found.transform : null;
        }
    }
}

namespace EntityStates
{
    public enum InterruptPriority
    {
        Any,
        Skill,
        Vehicle
    }

    public struct SerializableEntityStateType
    {
        public Type stateType;

        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }

        internal EntityState Instantiate() => (EntityState)Activator.CreateInstance(stateType);
    }

    public class EntityState
    {
        public RoR2.EntityStateMachine outer;
        public float fixedAge;

        /// <summary>
        /// Always true here; in the game it is true only where this object has network authority.
        /// </summary>
        protected bool isAuthority => true;
        protected GameObject gameObject => outer.gameObject;
        protected Transform transform => outer.transform;
        protected RoR2.CharacterBody characterBody => GetComponent<RoR2.CharacterBody>();
        protected RoR2.CharacterMotor characterMotor => GetComponent<RoR2.CharacterMotor>();
        protected RoR2.CameraTargetParams cameraTargetParams => GetComponent<RoR2.CameraTargetParams>();

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void FixedUpdate()
        {
            fixedAge += Time.fixedDeltaTime;
        }

        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;

        protected T GetComponent<T>() where T : class => outer.GetComponent<T>();

        protected Animator GetModelAnimator()
        {
            var modelLocator = GetComponent<RoR2.ModelLocator>();
            return modelLocator ? modelLocator.modelTransform.GetComponent<Animator>() : null;
        }

        protected Ray GetAimRay()
        {
            return new Ray(characterBody.aimOriginTransform.position, transform.forward);
        }

        /// <summary>
        /// Plays nothing here; the game's version plays the named state on the model's animator.
        /// </summary>
        protected void PlayAnimation(string layerName, string animationStateName)
        {
        }

        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
        }

        protected static void Destroy(Object obj)
        {
            Object.Destroy(obj);
        }
    }

    public class BaseSkillState : EntityState
    {
        public RoR2.GenericSkill activatorSkillSlot;
    }

    public class Idle : EntityState
    {
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    }
}
