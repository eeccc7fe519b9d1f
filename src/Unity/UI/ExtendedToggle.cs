/*
 * Toggle that, besides its normal behaviour, swaps sprites, colors and CanvasGroup alpha between
 * on and off values and raises separate events for true and false. A listener on onValueChanged is
 * registered on enable, and it updates the visuals and then raises m_OnTrue or m_OnFalse. Enabling
 * the toggle also applies the visuals for the current isOn, so they match the value before any
 * change event. Each state change is also passed to an extra TransitionSet, as the other extended
 * controls do.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{
    [AddComponentMenu("Valvalix/UI/Toggle (Extended)")]
    public class ExtendedToggle : Toggle
    {
        /// <summary>
        /// One CanvasGroup driven by the toggle. Alpha switches between onAlpha and offAlpha, and
        /// when each flag is set, interactable and blocksRaycasts follow the toggle value.
        /// </summary>
        [Serializable]
        public struct CanvasGroupFade
        {
            public CanvasGroup group;
            public float onAlpha;
            public float offAlpha;
            public bool toggleRaycasts;
            public bool toggleInteractible;
            public bool enabled;
        }

        /// <summary>
        /// One Graphic whose color is onColor when the toggle is on and offColor when it is off.
        /// </summary>
        [Serializable]
        public struct ColorToggle
        {
            public Graphic graphic;
            public Color onColor;
            public Color offColor;
            public bool enabled;
        }

        /// <summary>
        /// One Image whose sprite is onSprite when the toggle is on and offSprite when it is off.
        /// </summary>
        [Serializable]
        public struct SpriteToggle
        {
            public Image image;
            public Sprite onSprite;
            public Sprite offSprite;
            public bool enabled;
        }

        [Space, SerializeField]
        TransitionSet m_AdditionalTransitions;

        [SerializeField]
        UnityEvent m_OnTrue;

        [SerializeField]
        UnityEvent m_OnFalse;

        [SerializeField]
        private System.Collections.Generic.List<SpriteToggle> m_SpriteToggleList = new System.Collections.Generic.List<SpriteToggle>();

        [SerializeField]
        private System.Collections.Generic.List<ColorToggle> m_ColorToggleList = new System.Collections.Generic.List<ColorToggle>();

        [SerializeField]
        private System.Collections.Generic.List<CanvasGroupFade> m_CanvasGroupFadeList = new System.Collections.Generic.List<CanvasGroupFade>();

        /// <summary>
        /// Entries that are disabled or have no target are skipped, so half-filled inspector rows
        /// cause no errors. The three lists are applied in sprite, color, CanvasGroup order.
        /// </summary>
        private void UpdateVisuals(bool value)
        {
            foreach (SpriteToggle spriteToggle in m_SpriteToggleList)
            {
                if (spriteToggle.enabled && spriteToggle.image != null)
                {
                    spriteToggle.image.sprite = value ? spriteToggle.onSprite : spriteToggle.offSprite;
                }
            }

            foreach (ColorToggle colorToggle in m_ColorToggleList)
            {
                if (colorToggle.enabled && colorToggle.graphic != null)
                {
                    colorToggle.graphic.color = value ? colorToggle.onColor : colorToggle.offColor;
                }
            }

            foreach (CanvasGroupFade canvasGroupFade in m_CanvasGroupFadeList)
            {
                if (canvasGroupFade.enabled && canvasGroupFade.group != null)
                {
                    canvasGroupFade.group.alpha = value ? canvasGroupFade.onAlpha : canvasGroupFade.offAlpha;
                    // The toggle value itself is used here, so an off toggle makes the group
                    // non-interactable whatever its alpha.
                    if (canvasGroupFade.toggleInteractible)
                    {
                        canvasGroupFade.group.interactable = value;
                    }
                    if (canvasGroupFade.toggleRaycasts)
                    {
                        canvasGroupFade.group.blocksRaycasts = value;
                    }
                }
            }
        }

        public void UpdateVisuals()
        {
            UpdateVisuals(isOn);
        }

        /// <summary>
        /// Visuals change before the event fires, so m_OnTrue and m_OnFalse listeners see the
        /// updated graphics.
        /// </summary>
        protected virtual void OnValueChanged(bool value)
        {
            UpdateVisuals(value);

            (value ? m_OnTrue : m_OnFalse).Invoke();
        }

        private void RegisterAdditionalCallback()
        {
            // Removing before adding keeps one registration when OnEnable runs more than once.
            onValueChanged?.RemoveListener(OnValueChanged);
            onValueChanged?.AddListener(OnValueChanged);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            RegisterAdditionalCallback();

            // Visuals are applied on enable without raising the events, since no value change took
            // place.
            UpdateVisuals();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            base.OnDidApplyAnimationProperties();

            // Reapplies the current state after animation properties change.
            DoStateTransition(currentSelectionState, false);
        }

        protected override void InstantClearState()
        {
            // Clears the extra transitions before the base clears its own state.
            m_AdditionalTransitions.Clear(animationTriggers, false);

            base.InstantClearState();
        }

        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            base.DoStateTransition(state, instant);

            // Skipped while inactive, the same as in the other extended controls.
            if (gameObject.activeInHierarchy)
            {
                m_AdditionalTransitions.DoStateTransition((int)state, colors, animationTriggers, spriteState, instant);
            }
        }
    }
}
