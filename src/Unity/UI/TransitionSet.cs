/*
 * Groups several transition targets so that one selectable state change can drive all of them
 * together. TransitionSet holds the items and passes each call on to every item. Each
 * TransitionSetItem swaps in its own colors, triggers or sprites where its flags say so, then
 * hands the result to TransitionUtility.
 */
namespace Valvalix.Unity.UI
{

	using UnityEngine;
	using UnityEngine.UI;

	[System.Serializable]
	public struct TransitionSet
	{

		[SerializeField]
		private TransitionSetItem[] m_Items;
		/// <summary>
		/// Resets each item's target; when all is set, each item clears tint, sprite and animation
		/// whatever its transition kind is. A null item array does nothing.
		/// </summary>
		public void Clear(AnimationTriggers animationTriggers, bool all = false)
		{
			if (m_Items == null)
			{
				return;
			}
			foreach (var item in m_Items)
			{
				item.Clear(animationTriggers, all);
			}
		}
		public void DoStateTransition(
			int state,
			ColorBlock colors,
			AnimationTriggers animationTriggers,
			SpriteState spriteState,
			bool instant
		)
		{
			if (m_Items == null)
			{
				return;
			}
			foreach (var item in m_Items)
			{
				item.DoStateTransition(state, colors, animationTriggers, spriteState, instant);
			}
		}
		/// <summary>
		/// Clamps each item's fade duration to at least zero, so -0.5 becomes 0 while 0.3 stays
		/// 0.3, and writes the changed copy back into the array.
		/// </summary>
		public void ConstrainFadeDurations()
		{
			if (m_Items == null)
			{
				return;
			}
			for (var i = 0; i < m_Items.Length; i++)
			{
				var colors = m_Items[i].colors;
				colors.fadeDuration = Mathf.Max(colors.fadeDuration, 0f);
				m_Items[i].colors = colors;
			}
		}
	}

	[System.Serializable]
	public struct TransitionSetItem
	{

		public UnityEngine.UI.Selectable.Transition transition;

		public Graphic targetGraphic;

		public Animator targetAnimator;

		public bool hasCustomColors;
		public ColorBlock colors;

		public bool hasCustomAnimationTriggers;
		public AnimationTriggers animationTriggers;

		public bool hasCustomSpriteState;
		public SpriteState spriteState;

		/// <summary>
		/// Each Override replaces the shared value passed in with this item's own value only when
		/// the matching has-custom flag is set, so an item with no flags uses the set's defaults.
		/// </summary>
		public void Override(ref ColorBlock colors)
		{
			colors = hasCustomColors ? this.colors : colors;
		}
		public void Override(ref AnimationTriggers animationTriggers)
		{
			animationTriggers = hasCustomAnimationTriggers ? this.animationTriggers : animationTriggers;
		}
		public void Override(ref SpriteState spriteState)
		{
			spriteState = hasCustomSpriteState ? this.spriteState : spriteState;
		}

		public void Clear(AnimationTriggers animationTriggers, bool all = false)
		{
			Override(ref animationTriggers);
			TransitionUtility.Clear(
				transition: all ? null : transition,
				graphic: targetGraphic,
				animator: targetAnimator,
				animationTriggers: animationTriggers
			);
		}
		public void DoStateTransition(
			int state,
			ColorBlock colors,
			AnimationTriggers animationTriggers,
			SpriteState spriteState,
			bool instant
		)
		{
			Override(ref colors);
			Override(ref animationTriggers);
			Override(ref spriteState);
			TransitionUtility.DoStateTransition(
				state: state,
				transition: transition,
				graphic: targetGraphic,
				animator: targetAnimator,
				colors: colors,
				animationTriggers: animationTriggers,
				spriteState: spriteState,
				instant: instant
			);
		}
	}
}
