/*
 * Applies visual feedback to any graphic or animator by color tinting, sprite swapping or animator
 * triggers. DoStateTransition maps a state number to a target value and then acts according to the
 * transition kind, while Clear returns targets to a neutral look. Each helper returns without
 * doing anything when its target is missing.
 */
namespace Valvalix.Unity.UI
{

	using UnityEngine;
	using UnityEngine.UI;

	public static class TransitionUtility
	{

		public static void StartColorTween(Graphic targetGraphic, float fadeDuration, Color targetColor, bool instant)
		{
			if (targetGraphic == null)
			{
				return;
			}
			// Instant transitions use a zero duration; the two true arguments make the fade ignore
			// time scale and include alpha.
			targetGraphic.CrossFadeColor(targetColor, instant ? 0f : fadeDuration, true, true);
		}
		public static void DoSpriteSwap(Image image, Sprite sprite)
		{
			if (image == null)
			{
				return;
			}
			// Assigning null drops the override, so the image shows its own sprite again.
			image.overrideSprite = sprite;
		}
		public static void TriggerAnimation(Animator animator, AnimationTriggers animationTriggers, string triggername)
		{
			if (animator == null ||
				!animator.enabled ||
				!animator.isActiveAndEnabled ||
				animator.runtimeAnimatorController == null ||
				string.IsNullOrEmpty(triggername))
			{
				return;
			}
			// All five state triggers are reset before the new one is set, so a trigger left
			// pending by an earlier state cannot fire afterwards.
			animator.ResetTrigger(animationTriggers.normalTrigger);
			animator.ResetTrigger(animationTriggers.pressedTrigger);
			animator.ResetTrigger(animationTriggers.highlightedTrigger);
			animator.ResetTrigger(animationTriggers.selectedTrigger);
			animator.ResetTrigger(animationTriggers.disabledTrigger);
			animator.SetTrigger(triggername);
		}

		public static void Clear(
			UnityEngine.UI.Selectable.Transition? transition,
			Graphic graphic,
			Animator animator,
			AnimationTriggers animationTriggers
		)
		{
			// A null transition means clear everything: sprite, tint and animation are all reset,
			// not just the one matching kind.
			if (transition != null)
				switch (transition.Value)
				{
					case UnityEngine.UI.Selectable.Transition.ColorTint:
						StartColorTween(graphic, 0f, Color.white, true);
						break;

					case UnityEngine.UI.Selectable.Transition.SpriteSwap:
						DoSpriteSwap(graphic as Image, null);
						break;

					case UnityEngine.UI.Selectable.Transition.Animation:
						TriggerAnimation(animator, animationTriggers, animationTriggers.normalTrigger);
						break;
				}
			else
			{
				DoSpriteSwap(graphic as Image, null);
				StartColorTween(graphic, 0f, Color.white, true);
				TriggerAnimation(animator, animationTriggers, animationTriggers.normalTrigger);
			}
		}
		public static void DoStateTransition(
			int state,
			UnityEngine.UI.Selectable.Transition transition,
			Graphic graphic,
			Animator animator,
			ColorBlock colors,
			AnimationTriggers animationTriggers,
			SpriteState spriteState,
			bool instant
		)
		{
			Color tintColor;
			Sprite transitionSprite;
			string triggerName;
			// States 0 to 4 map to normal, highlighted, pressed, selected and disabled, and normal
			// uses no sprite so the image's own sprite returns. Any other number gives a black
			// tint, no sprite and an empty trigger, which TriggerAnimation ignores.
			switch (state)
			{
				default:
					tintColor = Color.black;
					transitionSprite = null;
					triggerName = string.Empty;
					break;

				case 0:
					tintColor = colors.normalColor;
					transitionSprite = null;
					triggerName = animationTriggers.normalTrigger;
					break;

				case 1:
					tintColor = colors.highlightedColor;
					transitionSprite = spriteState.highlightedSprite;
					triggerName = animationTriggers.highlightedTrigger;
					break;

				case 2:
					tintColor = colors.pressedColor;
					transitionSprite = spriteState.pressedSprite;
					triggerName = animationTriggers.pressedTrigger;
					break;

				case 3:
					tintColor = colors.selectedColor;
					transitionSprite = spriteState.selectedSprite;
					triggerName = animationTriggers.selectedTrigger;
					break;

				case 4:
					tintColor = colors.disabledColor;
					transitionSprite = spriteState.disabledSprite;
					triggerName = animationTriggers.disabledTrigger;
					break;
			}

			switch (transition)
			{
				case UnityEngine.UI.Selectable.Transition.ColorTint:
					// The tint is scaled by the multiplier on all four channels, so a color of
					// (0.5, 0.5, 0.5, 1) with multiplier 2 targets (1, 1, 1, 2).
					StartColorTween(graphic, colors.fadeDuration, tintColor * colors.colorMultiplier, instant);
					break;

				case UnityEngine.UI.Selectable.Transition.SpriteSwap:
					DoSpriteSwap(graphic as Image, transitionSprite);
					break;

				case UnityEngine.UI.Selectable.Transition.Animation:
					TriggerAnimation(animator, animationTriggers, triggerName);
					break;
			}
		}
	}
}
