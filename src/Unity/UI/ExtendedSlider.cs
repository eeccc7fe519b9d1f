/*
 * Slider whose state transitions are also applied to an extra TransitionSet, with the int state
 * and its colors, triggers and sprites.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{
    [AddComponentMenu("Valvalix/UI/Slider (Extended)")]
    public class ExtendedSlider : Slider
    {
        [Space, SerializeField]
        TransitionSet m_AdditionalTransitions;

        protected override void OnDidApplyAnimationProperties()
        {
            base.OnDidApplyAnimationProperties();

            // Reapplies the current state once animated values have been applied.
            DoStateTransition(currentSelectionState, false);
        }

        protected override void InstantClearState()
        {
            // The extra set is reset before the base resets its own state.
            m_AdditionalTransitions.Clear(animationTriggers, false);

            base.InstantClearState();
        }

        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            base.DoStateTransition(state, instant);

            // Inactive sliders do not forward the transition.
            if (gameObject.activeInHierarchy)
            {
                m_AdditionalTransitions.DoStateTransition((int)state, colors, animationTriggers, spriteState, instant);
            }
        }
    }
}
