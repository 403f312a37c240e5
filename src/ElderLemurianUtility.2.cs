/*
 * A short utility skill state. On entry it plays a breath gesture and an attack-speed-scaled
 * sound, and the authority client fires one projectile from the model's MuzzleMouth child. It
 * returns to the main state after 0.25 s on its own stopwatch.
 */
using EntityStates;
using EntityStates.LemurianBruiserMonster;
using UnityEngine;
using RoR2;
using RoR2.Projectile;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Lemurian
{
	public class ElderLemurianUtility : BaseState
	{
		public float stopWatch;

		public override void OnEnter()
		{
			base.OnEnter();
			base.PlayAnimation("Gesture, Override", "Flamebreath", "Flamebreath.playbackRate", 0.2f);
			Util.PlayAttackSpeedSound(ChargeMegaFireball.attackString, base.gameObject, this.attackSpeedStat);
				if (base.isAuthority) {
					// The rotation comes from the characterDirection object, so the shot follows
					// the body's facing instead of the aim ray. Damage is damageStat times
					// Primary1's coefficient.
					ProjectileManager.instance.FireProjectile(ElderLemurian.ElderUtilProjectile, base.GetModelTransform().GetComponent<ChildLocator>().FindChild("MuzzleMouth").transform.position,  this.characterMotor.characterDirection.gameObject.transform.rotation, base.gameObject, this.damageStat * Primary1.damageCoefficient, Primary1.force, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, 0f);
				}
			}
		

		public override void OnExit()
		{
			// Crossfading to BufferEmpty clears the override gesture so it does not linger after
			// the state ends.
			base.PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
			base.OnExit();
		}

		public override void FixedUpdate(){
			base.FixedUpdate();
			stopWatch += Time.fixedDeltaTime;
			if (stopWatch >= 0.25f) this.outer.SetNextStateToMain();
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Skill;
		}
	}
}
