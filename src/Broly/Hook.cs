/*
 * On the server, a hit that meets or exceeds combined health on a body with BrolyRevive and no
 * deathRegen buff triggers one revive. The revive adds deathRegen, four seconds of Immune and half
 * of full health, then forces the Body state machine into Special without spending ki.
 */
using RoR2;
using UnityEngine.Networking;

namespace Broly {
    internal class Hook {
        internal static void Hooks() {
			On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage;
		}

		private static void HealthComponent_TakeDamage(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo) {
			if (damageInfo.damage >= self.combinedHealth && self.body && self.body.GetComponent<BrolyRevive>() && !self.body.HasBuff(Prefabs.deathRegen) && NetworkServer.active) {
				self.body.AddBuff(Prefabs.deathRegen);
				self.body.AddTimedBuff(RoR2.RoR2Content.Buffs.Immune, 4f);
				self.Heal(self.fullHealth * 0.5f, default(RoR2.ProcChainMask), true);
				EntityStateMachine stateMachine = EntityStateMachine.FindByCustomName(self.body.gameObject, "Body");
				if (stateMachine && !(stateMachine.state is Special)) {
					Special nextState = new Special();
					nextState.consumeKi = false;
					stateMachine.SetInterruptState(nextState, EntityStates.InterruptPriority.Vehicle);
				}

			}
				// This runs in every case, so the hit's damage is still applied after a revive.
				orig(self, damageInfo);
		}
	}
}
