/*
 * Runs a timed ranged attack. Entering sets a duration that shrinks with attack speed and plays
 * the DoubleSlash sound and gesture; FixedUpdate then fires two void spike projectiles along the
 * aim ray and returns to the main state. Only the authority instance fires spikes and ends the
 * state. spikesfired and stopWatch, both reset in OnEnter, carry progress between ticks.
 */
using EntityStates;
using EntityStates.ImpMonster;
using RoR2;
using UnityEngine;
using static RoR2.Projectile.ProjectileImpactExplosion;
using RoR2.Projectile;
using UnityEngine.Networking;
using RoR2BepInExPack.GameAssetPaths;
using UnityEngine.AddressableAssets;


namespace Lemurian
{
    public class BleedDistance : BaseState
	{
		public static float procCoefficient;
		
		public static float baseDuration = 0.8f;
		public static float damageCoefficient = 0.75f;

		public static float selfForce = 2f;
		public static float forceMagnitude = 16f;
		public static GameObject hitEffectPrefab;
		public static GameObject swipeEffectPrefab;
		public static string enterSoundString;
		public static string slashSoundString;

		private OverlapAttack attack;

		private Animator modelAnimator;

		private float duration;
		/// <summary>
		/// Spikes fired in this state, from 0 to 2; the two fire checks read it so each spike goes
		/// out once.
		/// </summary>
		private int spikesfired;
		private RoR2.DamageTypeCombo damageType;

		private Transform modelTransform;

		public float stopWatch;

		public override void OnEnter()
		{
			base.OnEnter();
			// Example: 0.8 s at attack speed 1, 0.4 s at attack speed 2.
			duration = baseDuration / base.attackSpeedStat;
			modelAnimator = GetModelAnimator();
			modelTransform = GetModelTransform();

			base.characterBody.SetAimTimer(duration);

			// These spikes count as primary damage. The type goes with each shot, so the shared
			// spike prefab keeps its own.
			damageType = new RoR2.DamageTypeCombo
			{
				damageType = RoR2.DamageType.Generic,
				damageSource = RoR2.DamageSource.Primary
			};
			Util.PlayAttackSpeedSound(DoubleSlash.enterSoundString, base.gameObject, attackSpeedStat);
			if (this.modelAnimator)
			{
				// The gesture plays over 90% of the duration, so it finishes just before the state
				// ends.
				base.PlayAnimation("Gesture, Additive", "DoubleSlash", "DoubleSlash.playbackRate", duration * 0.9f, 0f);
				base.PlayAnimation("Gesture, Override", "DoubleSlash", "DoubleSlash.playbackRate", duration * 0.9f, 0f);
			}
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
				attack.Fire(null);
			}
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			stopWatch += Time.fixedDeltaTime;
			Ray aimRay = this.GetAimRay();

			// The first spike fires at 40% of the duration and the second at 50%, which is 0.32 s
			// and 0.4 s for a 0.8 s duration. If one tick crosses both marks, both blocks run and
			// both spikes fire in that tick. Damage uses BleedSec.damageCoefficient, force is 0
			// and the speed override is 150.
			if (this.stopWatch >= this.duration * 0.4f && this.spikesfired == 0 && this.isAuthority)
			{
				ProjectileManager.instance.FireProjectile(Imp.VoidSpike, aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * BleedSec.damageCoefficient, 0f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, 150f, damageType);
				this.spikesfired++;
			}
			if (this.stopWatch >= this.duration * 0.5f && this.spikesfired < 2 && this.isAuthority)
			{
				ProjectileManager.instance.FireProjectile(Imp.VoidSpike, aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * BleedSec.damageCoefficient, 0f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, 150f, damageType);
				this.spikesfired++;
			}
			// Ending uses fixedAge rather than stopWatch; both grow by the fixed step from entry.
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
