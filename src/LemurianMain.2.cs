/*
 * Main state that adds one fire buff stack per character level and grants a transform buff once
 * per cleared loop. It moves to Switch when the switch key is pressed while that buff is held.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace Lemurian
	{
    public class LemurianMain : GenericCharacterMain
    {
        private int i = 0;

        public override void OnEnter()
        {
            base.OnEnter();
				// After a switch at loop count 1, lastSwitchLoopCount is 1, so the buff comes back
				// only once loopClearCount reaches 2.
				if (Lemurian.lastSwitchLoopCount < Run.instance.loopClearCount)
				{
						   base.characterBody.AddBuff(Buffs.TransformBuff);
				}
		}

		public override void Update()
		{
			base.Update();

			// i counts the stacks this state instance has added. At level 3 it adds three stacks,
			// and a level-up to 4 adds one more.
			while (i < base.characterBody.level)
			{
				base.characterBody.AddBuff(Buffs.FireBuff);
				i++;
			}

			// Read every frame, as the key is down for one frame only.
			var doSwitch = UnityEngine.Input.GetKeyDown(Lemurian.switchKey.Value)
			&& base.characterBody.HasBuff(Buffs.TransformBuff) && base.isAuthority ;
			if (doSwitch)
			{
				   Lemurian.lastSwitchLoopCount = Run.instance.loopClearCount;
				   outer.SetNextState(new Switch());
			}
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
		}

        public override void OnExit()
        {
            base.OnExit();
        }
	}
}
