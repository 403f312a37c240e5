/*
 * A skill state that fires two projectiles along the aim ray at 40% and 50% of an
 * attack-speed-scaled duration, then returns to the main state once fixedAge reaches that
 * duration. OnEnter works out the duration, starts the sound and the gesture, and resets the shot
 * counter and stopwatch. FixedUpdate reads both of these each tick to decide when each shot and
 * the exit happen. Only the authority client fires the shots or ends the state.
 */
using RoR2;
using UnityEngine;
using R2API;
using EntityStates;
using EntityStates.ImpMonster;
using RoR2.Projectile;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Lemurian
{
	public class BleedDistance : BaseState
	{
		
		public static float baseDuration = 0.75f;
		public static float damageCoefficient = 1f;
		public static float procCoefficient;
		public static float selfForce = 2f;
		public static float forceMagnitude = 16f;
		public static GameObject hitEffectPrefab;
		public static GameObject swipeEffectPrefab;
		public static string enterSoundString;
		public static string slashSoundString;
		private OverlapAttack attack;
		private Animator modelAnimator;
		private float duration;
		int spikesfired = 0;
		private Transform modelTransform;

		public override void OnEnter()
		{
			base.OnEnter();
			// Higher attack speed shortens everything. At attack speed 1.5 the state lasts 0.75 /
			// 1.5 = 0.5 s, so the shots come near 0.2 s and 0.25 s.
			this.duration = baseDuration / this.attackSpeedStat;
			this.modelAnimator = base.GetModelAnimator();
			this.modelTransform = base.GetModelTransform();
			base.characterBody.SetAimTimer(duration);
			Util.PlayAttackSpeedSound(EntityStates.ImpMonster.DoubleSlash.enterSoundString, base.gameObject, this.attackSpeedStat);
			if (this.modelAnimator)
			{
				// Both layers play over 90% of the duration, so the gesture finishes just before
				// the state exits.
				base.PlayAnimation("Gesture, Additive", "DoubleSlash", "DoubleSlash.playbackRate", this.duration * 0.9f);
				base.PlayAnimation("Gesture, Override", "DoubleSlash", "DoubleSlash.playbackRate", this.duration * 0.9f);
			}
			// Both values must start at zero, because the shot gates in FixedUpdate compare
			// against them.
			spikesfired = 0;
			stopWatch = 0f;
		}



		public override void OnExit()
		{
			base.OnExit();
		}

		private void HandleSlash(string animatorParamName, string muzzleName, string hitBoxGroupName)
		{
			if (this.modelAnimator.GetFloat(animatorParamName) > 0.1f)
			{
				Util.PlaySound(DoubleSlash.slashSoundString, base.gameObject);
				EffectManager.SimpleMuzzleFlash(DoubleSlash.swipeEffectPrefab, base.gameObject, muzzleName, true);
				this.attack.Fire(null);
			}
		}
		public float stopWatch;

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			stopWatch += Time.fixedDeltaTime;
			Ray aimRay = base.GetAimRay();
			if (stopWatch >= this.duration * 0.4f && spikesfired == 0 && base.isAuthority)
			{
				// Damage is damageStat times BleedSec's coefficient, with zero force and a
				// separate crit roll for each shot.
				ProjectileManager.instance.FireProjectile(Imp.VoidSpike, aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * BleedSec.damageCoefficient, 0f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, -1f);
				spikesfired = spikesfired + 1;
			}
			// This gate accepts a count of 0 or 1. When one tick carries stopWatch past both the
			// 40% and 50% marks, both shots fire in that same tick.
			if (stopWatch >= this.duration * 0.5f && spikesfired < 2 && base.isAuthority)
			{
				ProjectileManager.instance.FireProjectile(Imp.VoidSpike, aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * BleedSec.damageCoefficient, 0f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, -1f);
				spikesfired = spikesfired + 1;
			}
			if (base.fixedAge >= this.duration && base.isAuthority)
			{
				this.outer.SetNextStateToMain();
			}
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.PrioritySkill;
		}
	}
}
