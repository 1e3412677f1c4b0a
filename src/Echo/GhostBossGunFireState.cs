using UnityEngine;


namespace Echo
{
	/// <summary>
	/// Create this class to support the triggering of ghost boss gun fire state to reverse the animator direction
	/// </summary>
	public class GhostBossGunFireState : StateMachineBehaviour
	{
		override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Flips the sign of the Speed parameter at either clip end, so the state plays forward
			// to its end and back to its start in a loop.
			if ((stateInfo.normalizedTime >= 1.0f && animator.GetFloat("Speed") > 0.0f) || (stateInfo.normalizedTime <= 0.0f && animator.GetFloat("Speed") < 0.0f))
			{
				animator.SetFloat("Speed", -animator.GetFloat("Speed"));
			}

		}
	}
}
