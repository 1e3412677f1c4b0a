/*
 * Looks up a descendant of the owner or of a chosen GameObject by name or slash-separated path on
 * entry. It stores the match, or null, in a GameObject variable and finishes in the same frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.GameObject)]
    [Tooltip("Finds the Child of a GameObject by Name.\nNote, you can specify a path to the child, e.g., LeftShoulder/Arm/Hand/Finger. If you need to specify a tag, use GetChild.")]
    public class FindChild : FsmStateAction
	{
		[RequiredField]
		[Tooltip("The GameObject to search.")]
		public FsmOwnerDefault gameObject;

		[RequiredField]
        [Tooltip("The name of the child. Note, you can specify a path to the child, e.g., LeftShoulder/Arm/Hand/Finger")]
		public FsmString childName;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the child in a GameObject variable.")]
		public FsmGameObject storeResult;

		public override void Reset()
		{
			gameObject = null;
            childName = string.Empty;
			storeResult = null;
		}

		
		public override void OnEnter()
		{
			DoFindChild();
			
			Finish();
		}
		
		void DoFindChild()
		{
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // With no target object the lookup is skipped, and storeResult keeps whatever it held
            // before.
            if (go == null)
            {
                return;
            }

            // A plain name matches only a direct child of go, while a path is followed one level
            // per segment.
            Transform trans = go.transform.FindChild(childName.Value);

            // A missing child overwrites the variable with null, unlike the missing-target case
            // above.
            storeResult.Value = trans != null ? trans.gameObject : null;
        }
    }
}
