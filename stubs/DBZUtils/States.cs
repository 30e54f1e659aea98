// The DBZUtils replacement's entity states, worked out from the Broly states built on them. Not DBZUtils's code.
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace DBZUtils
{
    public class DBZCharacterMain : EntityState
    {
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    }

    public class BasePowerupSpawnState : EntityState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= 1f && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }

    // Finds the skill and ki behaviours and the model's animator; a state started by a skill spends baseKiCost times its kiCost.
    public class BaseDBZSkillState : BaseSkillState
    {
        protected DBZSkillBehaviour skillBehaviour;
        protected KiBehaviour kiBehaviour;
        protected Animator animator;
        protected float baseKiCost = 1f;
        protected int skillIndex = -1;

        public override void OnEnter()
        {
            base.OnEnter();
            skillBehaviour = GetComponent<DBZSkillBehaviour>();
            kiBehaviour = GetComponent<KiBehaviour>();
            animator = GetModelAnimator();
            var skillDef = activatorSkillSlot ? activatorSkillSlot.skillDef as DBZSkillDef : null;
            if (skillDef && kiBehaviour)
            {
                kiBehaviour.SpendKi(baseKiCost * skillDef.kiCost);
            }
        }

        protected Ray AimRay => skillBehaviour ? skillBehaviour.aimRay : GetAimRay();

        protected void Hit(Vector3 position, float radius, float damageCoefficient)
        {
            new BlastAttack { attacker = gameObject, position = position, radius = radius, baseDamage = damageCoefficient * characterBody.damage, crit = Util.CheckRoll(characterBody.crit, characterBody.master) }.Fire();
        }
    }

    public class BaseKiState : BaseDBZSkillState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            kiBehaviour.ki = System.Math.Min(kiBehaviour.maxKiValue, kiBehaviour.ki + 0.5f * kiBehaviour.maxKiValue * Time.fixedDeltaTime);
            if (fixedAge >= 1f && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }

    public class DBZMeleeSkillState : BaseDBZSkillState
    {
        protected string hitboxName = "Punch";
        protected float damageCoefficient = 2.5f, duration = 0.5f;
        bool hit;

        public override void OnEnter()
        {
            base.OnEnter();
            DBZSurvivorCatalog.PlayVoice(characterBody, d => d.attackVO);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!hit && fixedAge >= duration / 2f)
            {
                hit = true;
                var hitbox = GetComponent<ModelLocator>().modelTransform.Find(hitboxName);
                Hit(hitbox.position, hitbox.localScale.magnitude / 2f, damageCoefficient);
            }
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }

    public class GiganticRageState : DBZMeleeSkillState
    {
        public override void OnEnter()
        {
            hitboxName = "GiganticRage";
            damageCoefficient = 6f;
            duration = 1.5f;
            base.OnEnter();
        }
    }

    // One blast a state: voice, animation, muzzle flash, projectile; the next State() follows until maxAttacks.
    public class BaseSequencedKiBlastState : BaseDBZSkillState
    {
        public int attackCount = 1;
        protected int maxAttacks = 1;
        protected float baseDamageCoefficient = 1f, duration = 0.2f;
        protected GameObject projectilePrefab, muzzleFlashPrefab;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayVO();
            PlayAnimation();
            if (muzzleFlashPrefab)
            {
                EffectManager.SimpleMuzzleFlash(muzzleFlashPrefab, gameObject, "Muzzle", false);
            }
            ProjectileManager.instance.FireProjectile(projectilePrefab, AimRay.origin, Util.QuaternionSafeLookRotation(AimRay.direction), gameObject,
                baseDamageCoefficient * characterBody.damage, 0f, Util.CheckRoll(characterBody.crit, characterBody.master), DamageColorIndex.Default, null, -1f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority)
            {
                if (attackCount < maxAttacks)
                {
                    outer.SetNextState(State());
                }
                else
                {
                    outer.SetNextStateToMain();
                }
            }
        }

        protected virtual void PlayVO()
        {
            DBZSurvivorCatalog.PlayVoice(characterBody, d => d.attackVO);
        }

        protected virtual void PlayAnimation()
        {
        }

        protected virtual BaseDBZSkillState State()
        {
            return null;
        }
    }

    public class QuickEventProjectileState : BaseSequencedKiBlastState
    {
        public override void OnEnter()
        {
            projectilePrefab = Prefabs.kiBlastProjectileGreenNoTarget;
            baseDamageCoefficient = 3f;
            duration = 0.5f;
            base.OnEnter();
        }
    }

    // Posts chargeSFX and holds for duration.
    public class BeamBaseState : BaseDBZSkillState
    {
        protected float duration = 1.5f;
        protected uint chargeSFX;

        public override void OnEnter()
        {
            base.OnEnter();
            AkSoundEngine.PostEvent(chargeSFX, gameObject);
            DBZSurvivorCatalog.PlayVoice(characterBody, d => d.skillVO);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }

    // Posts beamSFX, then hits along the aim ray every fireInterval for duration.
    public class BeamFire : BaseDBZSkillState
    {
        protected uint beamSFX;
        protected float duration = 2f, damageCoefficient = 1.2f, fireInterval = 0.25f, beamLength = 40f, beamRadius = 2f;
        float stopwatch;

        public override void OnEnter()
        {
            base.OnEnter();
            if (beamSFX != 0)
            {
                AkSoundEngine.PostEvent(beamSFX, gameObject);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            stopwatch += Time.fixedDeltaTime;
            if (stopwatch >= fireInterval)
            {
                stopwatch -= fireInterval;
                var ray = AimRay;
                for (var distance = beamRadius; distance < beamLength; distance += 2f * beamRadius)
                {
                    Hit(ray.GetPoint(distance), beamRadius, damageCoefficient);
                }
            }
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }

    // The charge effect appears once the subclass has set chargeEffectPrefab; after duration, SetNextState().
    public class AnimEventBeam : BaseDBZSkillState
    {
        protected GameObject chargeEffectPrefab;
        protected float duration = 1f;
        bool charged;

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!charged)
            {
                charged = true;
                EffectManager.SimpleMuzzleFlash(chargeEffectPrefab, gameObject, "Chest", false);
                DBZSurvivorCatalog.PlayVoice(characterBody, d => d.skillVO);
            }
            if (fixedAge >= duration && isAuthority)
            {
                SetNextState();
            }
        }

        protected virtual void SetNextState()
        {
            outer.SetNextStateToMain();
        }
    }

    public class AnimEventBeamFire : BeamFire
    {
        protected GameObject beamVFX;

        public override void OnEnter()
        {
            SetBeamVFX();
            base.OnEnter();
            EffectManager.SimpleMuzzleFlash(beamVFX, gameObject, "Chest", false);
        }

        protected virtual void SetBeamVFX()
        {
        }
    }
}
