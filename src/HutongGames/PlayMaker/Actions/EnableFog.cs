/*
 * Copies a bool into Unity's scene-wide RenderSettings.fog when the state is entered, either once
 * or, with everyFrame, again on every update until the state exits.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.RenderSettings)]
    [Tooltip("Enables/Disables Fog in the scene.")]
    public class EnableFog : FsmStateAction
    {
        [Tooltip("Set to True to enable, False to disable.")]
        public FsmBool enableFog;

        [Tooltip("Repeat every frame. Useful if the Enable Fog setting is changing.")]
        public bool everyFrame;

        public override void Reset()
        {
            enableFog = true;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            RenderSettings.fog = enableFog.Value;
            
            // Finishing here stops OnUpdate; with everyFrame set, the action keeps running so a
            // changing variable keeps reaching the fog setting.
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            RenderSettings.fog = enableFog.Value;
        }
    }
}
