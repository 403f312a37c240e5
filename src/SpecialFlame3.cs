/*
 * One-second skill state that summons small player-team Lemurians. On entry it roars and sets a
 * damage multiplier from fire buff stacks. Each tick the authority grants twelve preparation buff
 * stacks once, the server summons five fragile, fast Lemurians once half the duration has passed,
 * and the authority returns to the main state at full duration.
 */
using RoR2;
using System;
using EntityStates;
using R2API;
using BepInEx;
using System.Security;
using System.Security.Permissions;
using UnityEngine.Networking;
using UnityEngine;
namespace Lemurian
{
    public class SpecialFlame3 : BaseSkillState
    {
	public float baseDuration = 1f;
	private float duration;
	public float gangcount;
	public bool isDone;
	public int spawnedBoys;
	public float stopwatch;
	public int granter;
	public CharacterMaster lemMaster;
	public float damager;
        public override void OnEnter()
        {
            base.OnEnter();
	    this.duration = 1f;
	    this.granter = 0;
	    this.stopwatch = 0f;
	    Util.PlaySound("Roar", base.gameObject);
	    this.gangcount = 5f;
	    this.spawnedBoys = 0;
	    // The int count is cast before dividing, so 25 stacks gives 1.25 rather than 1.
	    this.damager = 1 + (float)base.characterBody.GetBuffCount(Lemurian.FireBuff)/100;
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
		if (base.isAuthority) {
		    // granter persists between ticks, so the buff is granted twelve times in total, not
		    // twelve times per tick.
		    while(this.granter < 12) {
			base.characterBody.AddBuff(Lemurian.PrepareBuff);
			this.granter++;
		    }
		}
	    this.stopwatch += Time.fixedDeltaTime;
				// All five spawn in a single tick. Clients also raise spawnedBoys, so they leave
				// the loop without summoning.
				while (this.spawnedBoys < this.gangcount && this.stopwatch >= this.duration / 2)
                {
					if (NetworkServer.active)
					{
						CharacterMaster summoned = new MasterSummon
						{
							masterPrefab = MasterCatalog.FindMasterPrefab("LemurianMonsterMaster"),
							position = base.characterBody.transform.position - new Vector3(UnityEngine.Random.Range(-15f, 15f), -2.5f, UnityEngine.Random.Range(-15f, 15f)),
							rotation = base.transform.rotation,
							summonerBodyObject = base.gameObject,
							ignoreTeamMemberLimit = true,
							teamIndexOverride = TeamIndex.Player
						}.Perform();
						// With 1 health and no per-level growth, each summon dies to any hit.
						summoned.GetBody().baseMaxHealth = 1;
						summoned.GetBody().levelMaxHealth = 0;
						summoned.GetBody().baseMoveSpeed = 12;
						summoned.GetBody().transform.localScale = Vector3.one * 0.6f;
						summoned.GetBody().baseCrit = base.characterBody.crit;
						// Half the caster's damage, scaled: 12 damage with a multiplier of 1.25
						// gives 7.5.
						summoned.GetBody().baseDamage = ((base.characterBody.damage)/2) * this.damager;
						summoned.GetBody().AddBuff(Lemurian.KillerBuff);
						summoned.GetBody().AddTimedBuff((BuffIndex)23, 15);
					}
                    this.spawnedBoys++;
                }
            if (this.stopwatch >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Stun;
        }
    }
}
