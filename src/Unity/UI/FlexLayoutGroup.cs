using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{
	/// <summary>
	/// A flex grid-like layout group that works with ILayoutController interface
	/// </summary>
	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	[AddComponentMenu("UI/Flex Layout Group")]
	public class FlexLayoutGroup : UIBehaviour, ILayoutGroup, ILayoutController, ILayoutElement, ISerializationCallbackReceiver
	{
		#region Public Properties/Member Variables...
		[SerializeField]
		float m_Spacing = 0f;
		[SerializeField]
		RectTransform.Axis m_PrimaryAxis = RectTransform.Axis.Horizontal;

		[SerializeField]
		HorizontalFlow m_HorizontalFlow = HorizontalFlow.LeftToRight;
		[SerializeField]
		VerticalFlow m_VerticalFlow = VerticalFlow.TopToBottom;

		[SerializeField]
		RectTransform m_TightBackgroundRect = null;
		[SerializeField]
		RectOffset m_Padding = new RectOffset();
		
		Vector2 m_MinSize = Vector2.zero;
		Vector2 m_TotalSize = Vector2.zero;
		DrivenRectTransformTracker m_Tracker = new DrivenRectTransformTracker();

		bool m_IsDirty = false;
		[SerializeField]
		List<Group> m_Groups = new List<Group>();
		[SerializeField]
		bool m_ForceExpand = false;
		[SerializeField]
		Justify m_Justify = Justify.Start;

		[SerializeField]
		Align m_Align = Align.Start;

		/// <summary>
		/// padding -- The padding to add around the child layout elements
		/// </summary>
		public RectOffset padding
		{
			// Reading padding marks the layout dirty, since the returned RectOffset can be changed
			// in place without going through the setter.
			get
			{
				MarkLayoutForRebuild();
				return m_Padding;
			}
			set
			{
				if (SetPropertyUtility.SetClass(ref m_Padding, value))
				{
					MarkLayoutForRebuild();
				}
			}
		}

		/// <summary>
		/// spacing -- The spacing to add in between layout elements
		/// </summary>
		public float spacing
		{
			get
			{
				return m_Spacing;
			}
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_Spacing, value))
				{
					MarkLayoutForRebuild();
				}
			}
		}

		/// <summary>
		/// primaryAxis -- The axis on which to layout the items horizontally or flex grid style.
		///
		/// If this group is Horizontal, then primaryAxis should be set to Horizontal; and vice versa, if the child group expands vertically, then primaryAxis should be set to Vertical
		/// </summary>
		public RectTransform.Axis primaryAxis
		{
			get
			{
				return m_PrimaryAxis;
			}
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_PrimaryAxis, value))
				{
					MarkLayoutForRebuild();
				}
			}
		}

		/// <summary>
		/// horizontalFlow -- Whether to layout widgets horizontally left-to-right or right-to-left.
		/// </summary>
		public HorizontalFlow horizontalFlow
		{
			get
			{
				return m_HorizontalFlow;
			}
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_HorizontalFlow, value))
				{
					MarkLayoutForRebuild();
				}
			}
		}
		/// <summary>
		/// verticalFlow -- Whether to layout widgets vertically top-to-bottom or bottom-to-top.
		/// </summary>
		public VerticalFlow verticalFlow
		{
			get
			{
				return m_VerticalFlow;
			}
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_VerticalFlow, value))
				{
					MarkLayoutForRebuild();
				}
			}
		}

		/// <summary>
		/// tightBackgroundRect -- A background rect to update accordingly to the layout content. Leave empty if using the Content button mode of UIButton, otherwise, assign the background rect of the button.
		///
		/// If the button color is set to Content mode, then the background rect will be resized to be the combined bounds of the immediate children of this layout.
		/// Therefore, if placed INSIDE a button, the background rect of that button should be specified here.
		/// </summary>
		public RectTransform tightBackgroundRect
		{
			get
			{
				return m_TightBackgroundRect;
			}
		}

		public float minWidth
		{
			get
			{
				return m_MinSize.x;
			}
		}

		public float preferredWidth
		{
			get
			{
				return m_TotalSize.x;
			}
		}

		public float flexibleWidth
		{
			get
			{
				// The group stretches along the axis it does not wrap on.
				return (m_PrimaryAxis != RectTransform.Axis.Horizontal) ? 1f : 0f;
			}
		}

		public float minHeight
		{
			get
			{
				return m_MinSize.y;
			}
		}

		public float preferredHeight
		{
			get
			{
				return m_TotalSize.y;
			}
		}

		public float flexibleHeight
		{
			get
			{
				return (m_PrimaryAxis != RectTransform.Axis.Vertical) ? 1f : 0f;
			}
		}

		/// <summary>
		/// forceExpand -- If true, will force the group to fit to its parent container. Otherwise, will shrink the group to contain its children tightly.
		/// </summary>
		public bool forceExpand
		{
			get
			{
				return m_ForceExpand;
			}
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_ForceExpand, value))
				{
					MarkLayoutForRebuild();
				}
			}
		}

		/// <summary>
		/// justify -- Define how elements will be positioned along the axis
		/// </summary>
		public Justify justify
		{
			get
			{
				return m_Justify;
			}
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_Justify, value))
				{
					MarkLayoutForRebuild();
				}
			}
		}

		/// <summary>
		/// align -- How to align elements on the axis
		/// </summary>
		public Align align
		{
			get
			{
				return m_Align;
			}
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_Align, value))
				{
					MarkLayoutForRebuild();
				}
			}
		}

		#endregion
		
		public int layoutPriority
		{
			get
			{
				return 1;
			}
		}

		void MarkLayoutForRebuild()
		{
			LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
		}

		#region MonoBehaviour Members...

		protected override void OnEnable()
		{
			base.OnEnable();
			MarkLayoutForRebuild();
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			m_Tracker.Clear();
		}
		#endregion UIBehaviour members...
		#region Protected APIs...
		int GetPrimaryAxis()
		{
			switch (primaryAxis)
			{
				case RectTransform.Axis.Horizontal:
					return 0;
				case RectTransform.Axis.Vertical:
					return 1;
				default:
					// This is only reached for an axis value outside the two enum members.
					throw new ArgumentException();
			}
		}

		Vector2 SetLayout()
		{
			int primaryAxis = GetPrimaryAxis();
			return SetLayout(primaryAxis);
		}

		Vector2 SetLayout(int primaryAxis)
		{
			Vector2Int prePadding = Vector2Int.zero;
			Vector2Int endPadding = Vector2Int.zero;
			Vector2 direction = Vector2.zero;
			Vector2 pivot = Vector2.zero;

			// Calculate padding and direction to flow
			if (m_HorizontalFlow == HorizontalFlow.LeftToRight)
			{
				prePadding.x = m_Padding.left;
				endPadding.x = m_Padding.right;
				pivot.x = 0f;
				direction.x = 1f;
			}
			else
			{
				// Invert left/right going right to left to allow flow in the correct order
				prePadding.x = m_Padding.right;
				endPadding.x = m_Padding.left;
				pivot.x = 1f;
				direction.x = -1f;
			}
			if (m_VerticalFlow == VerticalFlow.TopToBottom)
			{
				prePadding.y = m_Padding.top;
				endPadding.y = m_Padding.bottom;
				pivot.y = 1f;
				direction.y = -1f;
			}
			else
			{
				// Invert top/bottom going bottom to top to allow flow in the correct order
				prePadding.y = m_Padding.bottom;
				endPadding.y = m_Padding.top;
				pivot.y = 0f;
				direction.y = 1f;
			}

			return SetLayout(primaryAxis, direction, prePadding, endPadding, pivot);
		}

		Vector2 SetLayout(int primaryAxis, Vector2 direction, Vector2Int prePadding, Vector2Int endPadding, Vector2 pivot)
		{
			int secondaryAxis = 1 - primaryAxis;

			int combinedPrimaryPadding = prePadding[primaryAxis] + endPadding[primaryAxis];
			int combinedSecondaryPadding = prePadding[secondaryAxis] + endPadding[secondaryAxis];

			RectTransform rect = transform as RectTransform;
			// The tracker and groups are cleared first so that children which are removed or newly
			// ignored stop being driven and are not kept from the last pass.
			m_Tracker.Clear();
			m_Groups.Clear();

			Vector2 totalSize = rect.rect.size;
			Vector2 totalMin = Vector2.zero;
			Vector2 offset = Vector2.zero;
			Vector2 groupSize = Vector2.zero;
			Vector2 groupMin = Vector2.zero;
			List<RectTransform> currentRow = new List<RectTransform>();

			offset[primaryAxis] = prePadding[primaryAxis];
			offset[secondaryAxis] = prePadding[secondaryAxis];
			m_MinSize = Vector2.zero;
			for (int i = 0; i < rect.childCount; i++)
			{
				RectTransform child = rect.GetChild(i) as RectTransform;

				// Don't include inactive children or those which ignore layout
				if (!child.gameObject.activeSelf || child.GetComponent<ILayoutIgnorer>()?.ignoreLayout == true)
				{
					continue;
				}

				float minForPrimary = LayoutUtility.GetMinSize(child, primaryAxis);
				float minForSecondary = LayoutUtility.GetMinSize(child, secondaryAxis);

				m_MinSize[primaryAxis] = Mathf.Max(m_MinSize[primaryAxis], minForPrimary);
				m_MinSize[secondaryAxis] = Mathf.Max(m_MinSize[secondaryAxis], minForSecondary);

				// Assume the child is set with a pivot layout
				float preferredForPrimary = LayoutUtility.GetPreferredSize(child, primaryAxis);
				float preferredForSecondary = LayoutUtility.GetPreferredSize(child, secondaryAxis);
				Vector2 childSize = Vector2.zero;
				childSize[primaryAxis] = preferredForPrimary;
				childSize[secondaryAxis] = preferredForSecondary;

				// Position children on the side
				Vector2 position = Vector2.zero;
				// Wraps to a new group when the next child's preferred primary size would pass the
				// space inside the padding. The check also runs for the very first child, so if
				// that child alone is wider than the space, an empty group with zero size is added
				// first.
				if (groupSize[primaryAxis] + preferredForPrimary > totalSize[primaryAxis] - combinedPrimaryPadding)
				{
					// Create a new group; its size drops the trailing spacing, as the last group's
					// does below
					if (currentRow.Count > 0)
					{
						groupSize[primaryAxis] -= m_Spacing;
					}
					m_Groups.Add(new Group(offset, groupSize, currentRow));
					currentRow = new List<RectTransform>();

					offset[primaryAxis] = prePadding[primaryAxis];
					offset[secondaryAxis] += groupSize[secondaryAxis] + m_Spacing;
					// Accumulate the size of the finished group
					totalMin[secondaryAxis] += groupSize[secondaryAxis];

					position[primaryAxis] = offset[primaryAxis];
					position[secondaryAxis] = offset[secondaryAxis];

					groupSize = Vector2.zero;
				}
				else
				{
					position[primaryAxis] = offset[primaryAxis] + groupSize[primaryAxis];
					position[secondaryAxis] = offset[secondaryAxis];
				}

				// Position group
				currentRow.Add(child);
				// Spacing is added after every child, so a group's primary size carries one
				// trailing spacing until it is removed. For children of 40 and 60 with spacing 10,
				// the group size becomes 120, not 110.
				groupSize[primaryAxis] += preferredForPrimary + m_Spacing;
				groupSize[secondaryAxis] = Mathf.Max(groupSize[secondaryAxis], preferredForSecondary);

				// Capture total minimum size
				totalMin[primaryAxis] = Mathf.Max(totalMin[primaryAxis], groupSize[primaryAxis]);

				// Account for position with flow direction
				position[primaryAxis] *= direction[primaryAxis];
				// Children are anchored at the bottom-left, so the pivot-scaled rect size moves
				// the origin to the corner the flow starts from.
				position[primaryAxis] += totalSize[primaryAxis] * pivot[primaryAxis];
				position[secondaryAxis] *= direction[secondaryAxis];
				position[secondaryAxis] += totalSize[secondaryAxis] * pivot[secondaryAxis];

				// Track the rect
				m_Tracker.Add(this, child, DrivenTransformProperties.AnchoredPosition);
				m_Tracker.Add(this, child, DrivenTransformProperties.Anchors);
				m_Tracker.Add(this, child, DrivenTransformProperties.Pivot);
				m_Tracker.Add(this, child, DrivenTransformProperties.SizeDelta);

				// Set final layout
				child.anchorMin = Vector2.zero;
				child.anchorMax = Vector2.zero;
				child.pivot = pivot;
				child.anchoredPosition = position;
				child.sizeDelta = childSize;
			}

			// Append last
			groupSize[primaryAxis] -= m_Spacing;
			m_Groups.Add(new Group(offset, groupSize, currentRow));
			totalMin[primaryAxis] -= m_Spacing;
			// This adds one spacing between each two groups. For 3 groups of height 20 with
			// spacing 5, the secondary minimum is 60 + 10 before padding.
			totalMin[secondaryAxis] += groupSize[secondaryAxis] + (m_Spacing * (m_Groups.Count - 1));
			// Expand
			totalMin[primaryAxis] += combinedPrimaryPadding;
			totalMin[secondaryAxis] += combinedSecondaryPadding;

			// Despite its name, this is the usable length along the primary axis. It is the whole
			// rect when forceExpand is set, or the widest group otherwise, minus the primary
			// padding in both cases.
			float secondarySize = m_ForceExpand ? totalSize[primaryAxis] : totalMin[primaryAxis];
			secondarySize -= combinedPrimaryPadding;

			// This is the sign of a move along the primary axis in anchored space. Left-to-right
			// and bottom-to-top move positively. Right-to-left and top-to-bottom move negatively,
			// matching the direction vector used during placement.
			float spaceSideMultiplier = (primaryAxis == 0 ?
				(horizontalFlow == HorizontalFlow.LeftToRight ?
					1 :
					-1) :
				(verticalFlow == VerticalFlow.BottomToTop ?
					1 :
					-1));
			// This is the same sign rule applied to the secondary axis. It is used to push
			// children toward the far side of their group for Middle and End alignment.
			float spaceHeightMultiplier = (secondaryAxis == 0 ?
				(horizontalFlow == HorizontalFlow.LeftToRight ?
					1 :
					-1) :
				(verticalFlow == VerticalFlow.BottomToTop ?
					1 :
					-1));
			// Space out flexible widgets
			foreach (Group group in m_Groups)
			{
				// Adjust position to center the group on the minimum size
				float remainingSecondarySize = secondarySize - group.size[primaryAxis];
				float sumFlexibleSizes = 0;

				foreach (RectTransform child in group.children)
				{
					float flexibleForPrimary = LayoutUtility.GetFlexibleSize(child, primaryAxis);
					float flexibleForSecondary = LayoutUtility.GetFlexibleSize(child, secondaryAxis);
					sumFlexibleSizes += flexibleForPrimary;

					Vector2 currentPos = child.anchoredPosition;

					Vector2 childSize = child.sizeDelta;
					// Expand widgets into extra space for the group size
					childSize[secondaryAxis] = Mathf.Min(childSize[secondaryAxis] + flexibleForSecondary, group.size[secondaryAxis]);

					// Adjust aligning for the secondary axis
					float remainingSecondaryPartSize = group.size[secondaryAxis] - childSize[secondaryAxis];
					if (remainingSecondaryPartSize > 0)
					{
						switch (m_Align)
						{
							case Align.Middle:
								currentPos[secondaryAxis] += spaceHeightMultiplier * remainingSecondaryPartSize / 2;
								break;
							case Align.End:
								currentPos[secondaryAxis] += spaceHeightMultiplier * remainingSecondaryPartSize;
								break;
						}
					}

					child.anchoredPosition = currentPos;
					child.sizeDelta = childSize;
				}
				if (sumFlexibleSizes > 0)
				{
					float sizePerFlexiblePixel = 0f;
					// The index is advanced inside the inner loop header, so every later child in
					// the group is shifted by this child's growth before the outer loop moves on.
					for (int i = 0; i < group.children.Count;)
					{
						RectTransform child = group.children[i];

						// Expand widgets into extra space
						float flexibleForPrimary = LayoutUtility.GetFlexibleSize(child, primaryAxis);
						sizePerFlexiblePixel = flexibleForPrimary / sumFlexibleSizes;
						// Each child receives the remaining space in proportion to its flexible
						// weight, rounded down. With 100 remaining and weights 1 and 3, the
						// children grow by 25 and 75. Flooring can leave up to one unit per child
						// unused.
						float sizeIncreaseForChild = Mathf.Floor(remainingSecondarySize * sizePerFlexiblePixel);
						// Group.size is a class field, so this growth is kept and later reduces
						// the space that justify distributes.
						group.size[primaryAxis] += sizeIncreaseForChild;
						Vector2 childSize = child.sizeDelta;
						childSize[primaryAxis] += sizeIncreaseForChild;
						child.sizeDelta = childSize;

						// Adjust spacing so that the remaining children respect the flexible space
						for (int j = ++i; j < group.children.Count; j++)
						{
							child = group.children[j];
							Vector2 currentPos = child.anchoredPosition;
							currentPos[primaryAxis] += spaceSideMultiplier * sizeIncreaseForChild;
							child.anchoredPosition = currentPos;
						}
					}
				}

				// Space out children on the side axis
				float remainingSpaceInGroupOnPrimaryAxis = secondarySize - group.size[primaryAxis];
				switch (m_Justify)
				{
					default:
						// Unnamed enum values go through this path too. Only values with the high
						// bit set are treated as distributing modes.
						if (((byte)m_Justify & 128) == 0)
						{
							// Start keeps the current positions
							break;
						}

						// Justify mode
						if (group.children.Count == 1)
						{
							// No point distributing space for a single child, so just apply the offset
							switch (m_Justify)
							{
								case Justify.JustifyMiddle:
									RectTransform child = group.children[0];
									Vector2 currentPos = child.anchoredPosition;
									currentPos[primaryAxis] += spaceSideMultiplier * remainingSpaceInGroupOnPrimaryAxis / 2;
									child.anchoredPosition = currentPos;
									break;
								case Justify.JustifyEnd:
									child = group.children[0];
									currentPos = child.anchoredPosition;
									currentPos[primaryAxis] += spaceSideMultiplier * remainingSpaceInGroupOnPrimaryAxis;
									child.anchoredPosition = currentPos;
									break;
							}

							break;
						}

						// Distribute the remaining space
						float perIndexOffset = remainingSpaceInGroupOnPrimaryAxis / (group.children.Count - 1);
						float perIndexMultiplier = spaceSideMultiplier * perIndexOffset;
						// Start from the second child
						for (int i = 1; i < group.children.Count; i++)
						{
							RectTransform child = group.children[i];
							Vector2 currentPos = child.anchoredPosition;
							currentPos[primaryAxis] += perIndexMultiplier * i;
							child.anchoredPosition = currentPos;
						}
						break;
					case Justify.Middle:
						float halfMultiplier = spaceSideMultiplier * remainingSpaceInGroupOnPrimaryAxis / 2;
						
						for (int i = 0; i < group.children.Count; i++)
						{
							RectTransform child = group.children[i];
							Vector2 currentPos = child.anchoredPosition;
							currentPos[primaryAxis] += halfMultiplier;
							child.anchoredPosition = currentPos;
						}
						break;
					case Justify.End:
					{
						float wholeMultiplier = spaceSideMultiplier * remainingSpaceInGroupOnPrimaryAxis;
						
						for (int i = 0; i < group.children.Count; i++)
						{
							RectTransform child = group.children[i];
							Vector2 currentPos = child.anchoredPosition;
							currentPos[primaryAxis] += wholeMultiplier;
							child.anchoredPosition = currentPos;
						}
					} break;
				}

				// The tightened width is raised again if flexible growth made a group wider than
				// the earlier estimate.
				totalMin[primaryAxis] = Mathf.Max(totalMin[primaryAxis], group.size[primaryAxis] + combinedPrimaryPadding);
			}

			// Apply tight background
			if (m_TightBackgroundRect != null)
			{
				Vector2 tightPosition = Vector2.zero;
				m_Tracker.Add(this, m_TightBackgroundRect, DrivenTransformProperties.AnchoredPosition);
				m_Tracker.Add(this, m_TightBackgroundRect, DrivenTransformProperties.Anchors);
				m_Tracker.Add(this, m_TightBackgroundRect, DrivenTransformProperties.Pivot);
				m_Tracker.Add(this, m_TightBackgroundRect, DrivenTransformProperties.SizeDelta);
				
				// The background is anchored and pivoted at the flow's starting corner with zero
				// offset, so it covers the content from that corner out to its measured size.
				m_TightBackgroundRect.anchorMin = pivot;
				m_TightBackgroundRect.anchorMax = pivot;
				m_TightBackgroundRect.pivot = pivot;
				m_TightBackgroundRect.anchoredPosition = tightPosition;
				m_TightBackgroundRect.sizeDelta = totalMin;
			}

			return totalMin;
		}

		void TrySetLayout(RectTransform.Axis primaryAxis)
		{
			// Set the primary axis layout only if it's the axis we're laying out on
			if (m_PrimaryAxis == primaryAxis)
			{
				SetLayout();
			}
		}
		#endregion
		
		#region ILayoutGroup Members...
		public void SetLayoutHorizontal()
		{
			TrySetLayout(RectTransform.Axis.Horizontal);
		}

		public void SetLayoutVertical()
		{
			TrySetLayout(RectTransform.Axis.Vertical);
		}
		#endregion

		#region ILayoutElement Members...
		public void CalculateLayoutInputHorizontal()
		{
			// Both input passes run the full layout because the size along either axis depends on
			// how the children wrap.
			m_TotalSize = SetLayout();
		}

		public void CalculateLayoutInputVertical()
		{
			m_TotalSize = SetLayout();
		}
		#endregion
		
		#region ISerializationCallbackReceiver Members...
		void Update()
		{
			// Layout is rebuilt here rather than during deserialization, so the request is
			// deferred to the next Update.
			if (m_IsDirty)
			{
				MarkLayoutForRebuild();
				m_IsDirty = false;
			}
		}

		void ISerializationCallbackReceiver.OnBeforeSerialize() {}

		void ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			m_IsDirty = true;
		}
		#endregion

		#region Helper Classes...
		[Serializable]
		public class Group
		{
			public float sumFlexibleSizes;
			public Vector2 offset;
			public Vector2 size;
			public List<RectTransform> children;
			
			public Group(Vector2 offset, Vector2 size, List<RectTransform> children)
			{
				this.offset = offset;
				this.size = size;
				this.children = children;
			}
		}
		#endregion

		public enum HorizontalFlow
		{
			LeftToRight,
			RightToLeft
		}

		public enum VerticalFlow
		{
			TopToBottom,
			BottomToTop,
		}
		
		/// <summary>
		/// Alignment to use for positioning elements along the axis
		/// </summary>
		public enum Align
		{
			Start,
			Middle,
			End
		}
		
		/// <summary>
		/// Alignment for the displacement of elements equally across the axis
		/// </summary>
		public enum Justify : byte
		{
			// The high bit marks the modes that distribute the space between elements
			Start = 0,
			Middle = 1,
			End = 2,
			JustifyStart = 128,
			JustifyMiddle = 129,
			JustifyEnd = 130
		}
	}
}
