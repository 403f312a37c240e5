/*
 * Aims an arcing projectile for a Lemurian secondary skill, borrowing the Toolbot stun-drone aim
 * visuals. OnEnter sets range, speed, damage and prefabs before calling the base OnEnter.
 * FixedUpdate waits for the key to be released or for sprinting, then plays the cast effects and
 * returns to the main state.
 */
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using EntityStates;

namespace Lemurian
{
    public class Secondary3 : AimThrowableBase
    {

        /// <summary>
        /// Created only to borrow its arc and endpoint visualizer prefabs.
        /// </summary>
        private EntityStates.Toolbot.AimStunDrone stunDroneAim;

        public override void OnEnter()
        {
            if (stunDroneAim == null)
            {
                stunDroneAim = new EntityStates.Toolbot.AimStunDrone();
            }

            maxDistance = 75f;
            rayRadius = 2f;

            arcVisualizerPrefab = stunDroneAim.arcVisualizerPrefab;
            projectilePrefab = Lemurian.SecProjectile3;
            endpointVisualizerPrefab = stunDroneAim.endpointVisualizerPrefab;
            endpointVisualizerRadiusScale = 0.25f;

            setFuse = false;

            damageCoefficient = 5f;
            baseMinimumDuration = 0.1f;
            projectileBaseSpeed = 85f;

            // Writes to the shared prefab, so every projectile spawned from it keeps this roll
            // until the next entry; the chance is the FireBuff stack count as a percent, so 3
            // stacks ignite 3% of the time.
            Lemurian.SecProjectile3.GetComponent<ProjectileDamage>().damageType = Util.CheckRoll(characterBody.GetBuffCount(Buffs.FireBuff),
                characterBody.master) ? DamageType.IgniteOnHit : DamageType.Generic;

            base.OnEnter();
        }

        public override void FixedUpdate()
        {
            base.characterBody.SetAimTimer(0.15f);
            // Age is advanced here instead of by the base update.
            base.fixedAge += Time.fixedDeltaTime;

            bool performCast = false;

            if (base.isAuthority && !KeyIsDown() && fixedAge >= minimumDuration)
            {
                performCast = true;
            }

            // Sprinting forces the cast even without authority.
            if (characterBody && characterBody.isSprinting)
            {
                performCast = true;
            }
            if (performCast)
            {

                UpdateTrajectoryInfo(out currentTrajectoryInfo);

                PlayAnimation("Gesture", "FireFireball", "FireFireball.playbackRate", 0.2f);
                Util.PlaySound(EntityStates.Commando.DodgeState.dodgeSoundString, base.gameObject);
                string muzzleName = "MuzzleMouth";
                if (EntityStates.LemurianMonster.FireFireball.effectPrefab)
                {
                    EffectManager.SimpleMuzzleFlash(EntityStates.LemurianMonster.FireFireball.effectPrefab, base.gameObject, muzzleName, false);
                }

                // No projectile is spawned within this method itself.
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
