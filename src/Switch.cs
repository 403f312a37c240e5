/*
 * Switches the character between its two body forms. OnEnter points the master's body prefab at
 * the other form according to the current body's name token. The first fixed update fires a
 * knockback blast and a switch effect, and after 0.1 s the state returns to main; its exit
 * respawns the master in place, facing the aim.
 */
using UnityEngine;
using RoR2;
using EntityStates;
using Lemurian;

namespace Lemurian
{
    public class Switch : BaseState
    {
        public float stopwatch;
        public bool hasfired;
        public override void OnEnter()
        {
            base.OnEnter();
            this.stopwatch = 0f;
             this.hasfired = false;

            // At most one branch applies, since the token belongs to the current body and is not
            // changed here; an unmatched token leaves the prefab as it is, so the respawn
            // recreates the same form.
            if (base.characterBody.baseNameToken == "Lemurian_Survivor")
            {
                base.characterBody.master.bodyPrefab = ElderLemurian.ElderLemurianPrefab;
            }

            if(base.characterBody.baseNameToken == "ElderLemurian_Survivor")
            {
                base.characterBody.master.bodyPrefab = Lemurian.LemurianPrefab;
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            // The respawn uses the prefab chosen in OnEnter, at the body's current position.
            base.characterBody.master.Respawn(base.characterBody.transform.position, Util.QuaternionSafeLookRotation(base.GetAimRay().direction));
        }
        public override void FixedUpdate()
        {
            // detonate sets hasfired on every side, so the blast and the effect happen once per
            // entry.
            if (!this.hasfired)
            {
                detonate();
           }
            base.FixedUpdate();
            this.stopwatch += Time.fixedDeltaTime;

            if (this.stopwatch >= 0.1f && this.hasfired)
            {
                this.outer.SetNextStateToMain();
            }
        }
        public void detonate()
        {
            // Only the authority fires the blast; it deals 1 damage with no procs and mostly
            // pushes, with 2500 base force plus a fixed 1250 upward, within 25 units.
            if (base.isAuthority)
            {
                BlastAttack blastAttack = new BlastAttack
                {
                    attacker = base.gameObject,
                    inflictor = base.gameObject,
                    teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                    baseDamage = 1f,
                    baseForce = 2500f,
                    bonusForce = new Vector3(0, 1250, 0),
                    procCoefficient = 0f,
                    damageType = DamageType.Generic,
                    position = base.transform.position,
                    radius = 25f,
                    falloffModel = BlastAttack.FalloffModel.None,
                    attackerFiltering = AttackerFiltering.Default
                };

                blastAttack.Fire();
            }
            this.hasfired = true;
            EffectManager.SpawnEffect(LemPrefabs.SwitchEffect, new EffectData
            {
                origin = base.characterBody.corePosition,
                scale = 1f
            }, true);
        }
    }
}
