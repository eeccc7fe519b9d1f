/*
 * Draws one graph axis as a line with hash marks, optional head and tail cap images, and one text
 * label per graduation, and sizes itself inside its parent from the axis values. Property setters
 * and graduation methods only change stored values and call SetAllDirty. Update then rebuilds
 * labels and cap images while their flags are set. The layout callback for the axis's own
 * direction runs SetLayout, which places the labels, the axis rect and the caps through a
 * DrivenRectTransformTracker and then asks the parent GraphAxisPaddingController to recompute
 * padding. AddLines draws the mesh from the same base min and max ranges that label placement
 * uses.
 */
using System.Collections.Generic;

using Valvalix.Unity.UI;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Valvalix.Unity.Graphing.UI
{
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	[AddComponentMenu("UI/Graphing/Axis Graduations")]
	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public class GraphAxis : GraphGraduations, ILayoutController, ISerializationCallbackReceiver
	{
		#region SerializeFields
		[SerializeField]
		private float m_HeadSize = 1f;
		[SerializeField]
		private float m_TailSize = 1f;
		[SerializeField]
		private RectTransform.Axis m_Direction;
		[SerializeField]
		private float m_Anchor;
		[SerializeField]
		private Sprite m_HeadSprite;
		[SerializeField]
		private Sprite m_TailSprite;
		[SerializeField]
		private float m_CapPadding;
		[SerializeField]
		private Image m_HeadImage;
		[SerializeField]
		private Image m_TailImage;
		[SerializeField]
		private List<float> m_Graduations = new List<float>();
		[SerializeField]
		private string m_GraduationLabelFormat = "{0}";
		[SerializeField]
		private GameObject m_GraduationLabelPrefab;
		/// <summary>
		/// Reused Label components: entry i holds the label for the i-th graduation kept after
		/// truncation, and once placed it sits at sibling index i plus labelChildIndexOffset.
		/// </summary>
		[SerializeField]
		private List<Label> m_GraduationLabels = new List<Label>();
		[SerializeField]
		private float m_GraduationLabelPadding = 0;
		/// <summary>
		/// FormerlySerializedAs on this field and the next lets values saved under the older field
		/// names load into them.
		/// </summary>
		[SerializeField, FormerlySerializedAs("m_GraduationLength")]
		private float m_HashMarkLength = 5f;
		[SerializeField, FormerlySerializedAs("m_Clamp")]
		private bool m_ClampAnchor = true;
		#endregion

		#region Private Fields
		/// <summary>
		/// Created lazily by the graduations property on first use and reused after that.
		/// </summary>
		private IReadOnlyList<float> m_GraduationsReadOnly;
		/// <summary>
		/// One-item list holding the current anchor, returned by GetGraduationsSelf for the cross
		/// axis; it is overwritten in place instead of being rebuilt.
		/// </summary>
		private List<float> m_AnchorList;
		private IReadOnlyList<float> m_AnchorListReadOnly;

		private IReadOnlyList<Label> m_GraduationLabelsReadOnly;

		/// <summary>
		/// Both flags start set, so the first Update or layout pass builds the labels and cap
		/// images.
		/// </summary>
		private bool m_LabelsAreDirty = true;
		private bool m_ImagesAreDirty = true;

		/// <summary>
		/// Records which RectTransform properties this component drives; it is cleared at the start
		/// of each SetLayout and refilled as each rect is placed.
		/// </summary>
		private DrivenRectTransformTracker m_Tracker;
		private GraphAxisPaddingController m_PaddingController;
		#endregion

		#region Public Properties
		public float anchor
		{
			get
			{
				return m_Anchor;
			}
			set
			{
				// SetStruct returns true only when the value changed, so assigning the same anchor
				// triggers no rebuild.
				if (SetPropertyUtility.SetStruct(ref m_Anchor, value))
				{
					SetAllDirty();
				}
			}
		}

		public RectTransform.Axis direction
		{
			get
			{
				return m_Direction;
			}
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_Direction, value))
				{
					SetAllDirty();
				}
			}
		}

		public Image head
		{
			get
			{
				return m_HeadImage;
			}
		}

		public Image tail
		{
			get
			{
				return m_TailImage;
			}
		}

		public IReadOnlyList<float> graduations
		{
			get
			{
				return m_GraduationsReadOnly ?? (m_GraduationsReadOnly = m_Graduations.AsReadOnly());
			}
		}

		public IReadOnlyList<Label> labels
		{
			get
			{
				return m_GraduationLabelsReadOnly ?? (m_GraduationLabelsReadOnly = m_GraduationLabels.AsReadOnly());
			}
		}

		public override int priority
		{
			get
			{
				return 120;
			}
		}

		/// <summary>
		/// Head and tail images are moved to the front of the child list, so labels start after
		/// however many of them are assigned: 0, 1 or 2.
		/// </summary>
		protected int labelChildIndexOffset
		{
			get
			{
				return (m_HeadImage == null ? 0 : 1) + (m_TailImage == null ? 0 : 1);
			}
		}
		#endregion

		#region Protected Methods
		protected override void OnEnable()
		{
			base.OnEnable();
			// Marks everything dirty so a re-enabled axis rebuilds its labels, caps and layout
			// even if nothing changed while it was off.
			SetAllDirty();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// On top of the base dirtying, sets both local flags for Update and queues a layout
		/// rebuild so SetLayout runs again.
		/// </summary>
		public override void SetAllDirty()
		{
			base.SetAllDirty();
			m_LabelsAreDirty = true;
			m_ImagesAreDirty = true;
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		}

		public void AddGraduation(float value)
		{
			m_Graduations.Add(value);
			SetAllDirty();
		}

		public void AddGraduations(IEnumerable<float> values)
		{
			m_Graduations.AddRange(values);
			SetAllDirty();
		}

		public void AddGraduations(params float[] values)
		{
			// The cast selects the IEnumerable overload; without it the array would bind back to
			// this params overload and recurse forever.
			AddGraduations((IEnumerable<float>)values);
		}

		public void SetGraduation(int index, float value)
		{
			// Reads into a local copy so SetStruct can compare values without touching the list;
			// an out-of-range index throws from the List indexer before anything changes.
			float current = m_Graduations[index];
			if(SetPropertyUtility.SetStruct(ref current, value))
			{
				m_Graduations[index] = value;
				SetAllDirty();
			}
		}

		public void SetGraduations(float min, float max)
		{
			m_Graduations.Clear();
			m_Graduations.Add(min);
			m_Graduations.Add(max);
			SetAllDirty();
		}

		/// <summary>
		/// Stores the three values in call order (min, max, average) without sorting them.
		/// </summary>
		public void SetGraduations(float min, float max, float average)
		{
			m_Graduations.Clear();
			m_Graduations.Add(min);
			m_Graduations.Add(max);
			m_Graduations.Add(average);
			SetAllDirty();
		}

		public void SetGraduations(IEnumerable<float> values)
		{
			m_Graduations.Clear();
			m_Graduations.AddRange(values);
			SetAllDirty();
		}

		public void SetGraduations(params float[] values)
		{
			SetGraduations((IEnumerable<float>)values);
		}

		public void ClearGraduations()
		{
			m_Graduations.Clear();
			SetAllDirty();
		}
		#endregion

		#region Protected Methods
		protected override void AddLines(Rect rect, VertexHelper vh)
		{
			int mainAxis;
			int orthoAxis;
			// Any direction other than Horizontal is treated as vertical: main axis index 1 (y)
			// and cross-axis index 0 (x).
			if (m_Direction != RectTransform.Axis.Horizontal)
			{
				mainAxis = 1;
				orthoAxis = 0;
			}
			else
			{
				mainAxis = 0;
				orthoAxis = 1;
			}

			Vector2 corner = default(Vector2);
			// Offset from the pivot to the start of the line. With the pivot that SetLayoutSelf
			// sets (0 along the axis, 1 across it), both terms are 0, so drawing starts at the
			// pivot: the top-left corner for a horizontal axis and the bottom-right corner for a
			// vertical one.
			corner[mainAxis] = -rect.size[mainAxis] * rectTransform.pivot[mainAxis];
			corner[orthoAxis] = -rect.size[orthoAxis] * (1 - rectTransform.pivot[orthoAxis]);

			var mainDim = rect.size[mainAxis];

			Vector2 start = Vector2.zero;
			float length = mainDim;

			// Each cap sprite lengthens the line by m_CapPadding, and the tail sprite also moves
			// the start back by that amount. Example: size 100 and padding 4 with both sprites
			// give start -4 and length 108, so the line ends at 104.
			if (m_HeadSprite != null)
			{
				length += m_CapPadding;
			}
			if (m_TailSprite != null)
			{
				length += m_CapPadding;
				start[mainAxis] -= m_CapPadding;
			}

			AddLine(vh, start + corner, length, mainAxis, 0);

			var graduations = GetGraduationsAlongAxis(m_Direction);

			var dimMin = min;
			var size = max;
			int count = 0;

			for (int i = 0; i < graduations.Count; i++)
			{
				float graduation = graduations[i];
				// Maps the value into the 0..1 range of the base min..max on the main axis; with
				// min 0 and max 10, a value of 2.5 gives 0.25.
				float percent = (graduation - dimMin[mainAxis]) / (size[mainAxis] - dimMin[mainAxis]);
				if (m_TruncateGraduations && (percent < 0 || percent > 1))
				{
					continue;
				}

				var extension = default(Vector2);
				// The Min keeps a mark at percent 1 inside the rect: with a size of 200 and a line
				// width of 2, it is placed at 198, not 200. Each mark starts m_HashMarkLength
				// below a horizontal line, or to the left of a vertical one.
				extension[mainAxis] = Mathf.Min(mainDim * percent, mainDim - m_LineWidth);
				extension[orthoAxis] = -m_HashMarkLength;

				// count is raised before drawing, so the first mark passes 4 and the next passes
				// 8, while the axis line used 0.
				count += 1;
				AddLine(vh, extension + corner, m_HashMarkLength, orthoAxis, count * 4);
			}
		}

		private Label InstantiateLabel()
		{
			return Instantiate(m_GraduationLabelPrefab, rectTransform).GetComponent<Label>();
		}

		/// <summary>
		/// Callers ask for indexes 0, 1, 2 and so on in order, so the list only ever needs to grow
		/// by one entry. A missing entry is taken from the existing child at the matching sibling
		/// position, or else from a new prefab instance. An entry whose object was destroyed
		/// compares equal to null and is replaced.
		/// </summary>
		private Label GetLabel(int index)
		{
			if (m_GraduationLabels.Count <= index)
			{
				if (rectTransform.childCount > index + labelChildIndexOffset)
				{
					m_GraduationLabels.Add(rectTransform.GetChild(index + labelChildIndexOffset).GetComponent<Label>());
				}
				else
				{
					m_GraduationLabels.Add(InstantiateLabel());
				}
			}

			var label = m_GraduationLabels[index];
			if (label == null)
			{
				label = InstantiateLabel();
				m_GraduationLabels[index] = label;
			}
			// NotEditable stops the generated label from being edited in the Inspector, since
			// every rebuild rewrites it.
			label.gameObject.hideFlags = HideFlags.NotEditable;

			return label;
		}

		private void FixLabelRect(Label label, int index)
		{
			var labelRectTransform = label.GetComponent<RectTransform>();

			// Keeping the sibling order equal to the list order lets DeactivateUnusedLabels treat
			// every child past the used count as spare.
			labelRectTransform.SetSiblingIndex(index + labelChildIndexOffset);
			labelRectTransform.localScale = Vector3.one;
		}

		private void SetLabelText(Label label, TextAnchor textAlignment, float graduation)
		{
			// m_GraduationLabelFormat is a composite format string that takes the value as
			// argument 0; for example, "{0:0.00}" with 2.5 gives "2.50".
			label.text.text = string.Format(m_GraduationLabelFormat, graduation);
			label.text.alignment = textAlignment;
			label.text.color = color;
		}

		private void DeactivateUnusedLabels(int used)
		{
			// Turns off every child after the used labels, whatever that child holds; the labels
			// stay in the list for reuse on the next rebuild.
			for (int i = used + labelChildIndexOffset; i < rectTransform.childCount; i++)
			{
				rectTransform.GetChild(i).gameObject.SetActive(false);
			}
		}

		private void UpdateImage(Image image, Sprite sprite, float size)
		{
			if (image == null)
			{
				return;
			}

			// Each image is moved to sibling index 0, and the head is handled first, so the tail
			// ends up ahead of it; both stay before the labels, which matches
			// labelChildIndexOffset.
			image.rectTransform.SetParent(rectTransform, false);
			image.rectTransform.SetSiblingIndex(0);
			image.color = color;
			image.sprite = sprite;
			image.preserveAspect = true;
			// With no sprite, the image remains a child but is hidden.
			image.enabled = sprite != null;
		}

		private void UpdateImages()
		{
			m_ImagesAreDirty = false;

			UpdateImage(m_HeadImage, m_HeadSprite, m_HeadSize);
			UpdateImage(m_TailImage, m_TailSprite, m_TailSize);
		}

		/// <summary>
		/// Activates one label per graduation inside min..max on the axis direction, in order, and
		/// hides the leftovers; SetLayoutText sets the positions later.
		/// </summary>
		private void UpdateLabels()
		{
			m_LabelsAreDirty = false;

			TextAnchor textAlignment;
			int mainAxis;

			Vector2 textAnchor;
			if(m_Direction != RectTransform.Axis.Horizontal)
			{
				textAnchor = new Vector2(1, 0.5f);
				textAlignment = TextAnchor.MiddleRight;
				mainAxis = 1;
			}
			else
			{
				textAnchor = new Vector2(0.5f, 1);
				textAlignment = TextAnchor.UpperCenter;
				mainAxis = 0;
			}

			var dimMin = min;
			var size = max;

			var graduations = GetGraduationsAlongAxis(m_Direction);

			int labelCount = 0;
			for (int i = 0; i < graduations.Count; i++)
			{
				float graduation = graduations[i];

				// This drops the same values that SetLayoutText drops when percent falls outside
				// 0..1, which matters because that method indexes m_GraduationLabels by the count
				// of kept graduations.
				if (m_TruncateGraduations && (graduation > size[mainAxis] || graduation < dimMin[mainAxis]))
				{
					continue;
				}

				var label = GetLabel(labelCount);
				label.gameObject.SetActive(true);

				SetLabelText(label, textAlignment, graduation);

				FixLabelRect(label, labelCount);

				labelCount += 1;
			}

			DeactivateUnusedLabels(labelCount);
		}

		protected override void Update()
		{
			base.Update();

			if (m_LabelsAreDirty)
			{
				UpdateLabels();
			}

			if (m_ImagesAreDirty)
			{
				UpdateImages();
			}
		}

		/// <summary>
		/// Places each kept label at its value's fraction along the axis, anchored on the line's
		/// edge and pushed out past the hash mark and the padding, sized to the text's preferred
		/// size. maxLabelSize returns the largest extent across the axis: label heights of 14 and
		/// 18 on a horizontal axis give 18.
		/// </summary>
		private void SetLayoutText(int primaryAxis, int orthogonalAxis, TextAnchor alignment, Vector2 pivot, out float maxLabelSize)
		{
			maxLabelSize = 0f;

			var labelDimMin = min;
			var labelSize = max;

			var graduations = this.GetGraduations(primaryAxis);

			int graduationIndex = 0;
			for (int i = 0; i < graduations.Count; i++)
			{
				float graduation = graduations[i];

				float percent = (graduation - labelDimMin[primaryAxis]) / (labelSize[primaryAxis] - labelDimMin[primaryAxis]);

				if (m_TruncateGraduations && (percent < 0 || percent > 1))
				{
					continue;
				}

				// Relies on UpdateLabels having made one label per kept graduation in the same
				// order; SetLayout runs it first whenever the flag is set.
				var label = m_GraduationLabels[graduationIndex];
				var rectTransform = label.GetComponent<RectTransform>();

				var sizeDelta = new Vector2(label.text.preferredWidth, label.text.preferredHeight);

				Vector2 anchorPos = default(Vector2);
				Vector2 anchoredPos = default(Vector2);
				anchorPos[primaryAxis] = percent;
				anchorPos[orthogonalAxis] = 1;
				anchoredPos[orthogonalAxis] = -(m_HashMarkLength + m_GraduationLabelPadding);

				rectTransform.pivot = pivot;
				rectTransform.sizeDelta = sizeDelta;
				rectTransform.anchorMin = anchorPos;
				rectTransform.anchorMax = anchorPos;
				rectTransform.anchoredPosition = anchoredPos;

				// Marks the label's whole transform as driven, so editor edits to it are locked
				// and overwritten by the next layout.
				m_Tracker.Add(this, rectTransform, DrivenTransformProperties.All);

				if (sizeDelta[orthogonalAxis] > maxLabelSize)
				{
					maxLabelSize = sizeDelta[orthogonalAxis];
				}

				graduationIndex += 1;
			}
		}

		/// <summary>
		/// Places a cap image at one end of the line: side 1 (the head) at the far end and side 0
		/// (the tail) at the start.
		/// </summary>
		private void SetLayoutImage(int primaryAxis, int orthogonalAxis, Image image, float size, int side)
		{
			if (image == null)
			{
				return;
			}

			var rectTransform = image.rectTransform;

			Vector2 textAnchor = Vector2.zero;
			textAnchor.x = 0.5f;
			textAnchor.y = 0;

			Vector2 anchorPos = Vector2.zero;
			anchorPos[primaryAxis] = side;
			anchorPos[orthogonalAxis] = 1;

			Vector2 anchoredPos = Vector2.zero;
			anchoredPos[orthogonalAxis] += m_LineWidth / 2f;
			anchoredPos[primaryAxis] += (side == 0 ? -m_CapPadding : m_CapPadding) - 0.5f;

			// The cap is square, sized m_HeadSize or m_TailSize times the line width; a size of 3
			// with a line width of 2 gives 6 by 6.
			size *= m_LineWidth;
			Vector2 sizeDelta = new Vector2(size, size);

			// Packs axis and side into 0..3, so a vertical head is 1<<1|1 = 3. Each rotation turns
			// the bottom-center pivot toward the line so the sprite extends outward: up for 3,
			// down for 2, right for 1 and left for 0.
			int mask = primaryAxis << 1 | side;

			switch (mask)
			{
				case 0: // x axis at 0
					{
						rectTransform.localRotation = Quaternion.Euler(0, 0, 90);
					}
					break;
				case 1: // x axis at 1
					{
						rectTransform.localRotation = Quaternion.Euler(0, 0, 270);
					}
					break;
				case 2: // y axis at 0
					{
						rectTransform.localRotation = Quaternion.Euler(0, 0, 180);
					}
					break;
				case 3: // y axis at 1
					{
						rectTransform.localRotation = Quaternion.Euler(0, 0, 0);
					}
					break;
			}

			rectTransform.pivot = textAnchor;
			rectTransform.anchorMin = anchorPos;
			rectTransform.anchorMax = anchorPos;
			rectTransform.anchoredPosition = anchoredPos;
			rectTransform.sizeDelta = sizeDelta;

			m_Tracker.Add(this, rectTransform, DrivenTransformProperties.All);
		}

		private void SetLayoutImages(int primaryAxis, int orthogonalAxis)
		{
			SetLayoutImage(primaryAxis, orthogonalAxis, m_HeadImage, m_HeadSize, 1);
			SetLayoutImage(primaryAxis, orthogonalAxis, m_TailImage, m_TailSize, 0);
		}

		/// <summary>
		/// Stretches the axis rect along its direction, places it across the axis at the anchor's
		/// fraction of min..max there, and makes it thick enough for the line, the hash marks, the
		/// padding and the largest label.
		/// </summary>
		private void SetLayoutSelf(int primaryAxis, int orthogonalAxis, float maxLabelSize)
		{
			var anchorMin = rectTransform.anchorMin;
			var anchorMax = rectTransform.anchorMax;
			var anchoredPos = rectTransform.anchoredPosition;
			var sizeDelta = rectTransform.sizeDelta;
			var pivot = rectTransform.pivot;

			var labelDimMin = min;
			var labelSize = max;

			// Example: with min 0 and max 10 across the axis, anchor 2.5 gives 0.25; anchor 15
			// gives 1 when clamped, or 1.5 when not, which places the axis outside the parent's
			// rect.
			float percent = ((m_ClampAnchor ? Mathf.Clamp(m_Anchor, labelDimMin[orthogonalAxis], labelSize[orthogonalAxis]) : m_Anchor) - labelDimMin[orthogonalAxis]) / (labelSize[orthogonalAxis] - labelDimMin[orthogonalAxis]);
			float dimension = maxLabelSize + m_LineWidth + m_HashMarkLength + m_GraduationLabelPadding;

			anchorMin[primaryAxis] = 0;
			anchorMin[orthogonalAxis] = percent;
			anchorMax[primaryAxis] = 1;
			anchorMax[orthogonalAxis] = percent;

			anchoredPos[primaryAxis] = 0;
			anchoredPos[orthogonalAxis] = 0;

			sizeDelta[primaryAxis] = 0;
			sizeDelta[orthogonalAxis] = dimension;

			// Pivot 1 across the axis makes the rect hang from the anchor line, below a horizontal
			// axis or left of a vertical one, which is where the hash marks and labels are drawn.
			pivot[primaryAxis] = 0;
			pivot[orthogonalAxis] = 1;

			rectTransform.anchorMin = anchorMin;
			rectTransform.anchorMax = anchorMax;
			rectTransform.anchoredPosition = anchoredPos;
			rectTransform.sizeDelta = sizeDelta;
			rectTransform.pivot = pivot;

			// Only these four properties are driven; rotation and scale stay editable.
			m_Tracker.Add(this, rectTransform,
				DrivenTransformProperties.Pivot |
				DrivenTransformProperties.AnchoredPosition |
				DrivenTransformProperties.Anchors |
				DrivenTransformProperties.SizeDelta);
		}

		private void SetLayout()
		{
			// Releases the previous pass's driven properties before they are added again below.
			m_Tracker.Clear();

			TextAnchor alignment;
			Vector2 pivot;
			int primaryAxis;
			int orthoAxis;
			if (m_Direction != RectTransform.Axis.Horizontal)
			{
				var textPivot = new Vector2(1, 0.5f);
				alignment = TextAnchor.MiddleRight;
				pivot = textPivot;
				primaryAxis = 1;
				orthoAxis = 0;
			}
			else
			{
				var textPivot = new Vector2(0.5f, 1f);
				alignment = TextAnchor.UpperCenter;
				pivot = textPivot;
				primaryAxis = 0;
				orthoAxis = 1;
			}

			// Graduations changed since the last Update get their labels before they are placed.
			if (m_LabelsAreDirty)
			{
				UpdateLabels();
			}

			// The order matters: SetLayoutSelf needs the label size that SetLayoutText measures,
			// and padding is recomputed only after every rect has been placed.
			SetLayoutText(primaryAxis, orthoAxis, alignment, pivot, out var maxLabelSize);
			SetLayoutSelf(primaryAxis, orthoAxis, maxLabelSize);
			SetLayoutImages(primaryAxis, orthoAxis);

			// GetComponentInParent also checks this object; the result is cached, and the lookup
			// is repeated on each call while it is still null.
			m_PaddingController = m_PaddingController ?? GetComponentInParent<GraphAxisPaddingController>();
			m_PaddingController?.RecalculatePadding();
		}
		#endregion

		#region ILayoutController
		public void SetLayoutHorizontal()
		{
			// Each callback runs SetLayout only for the matching direction, so only one of the two
			// does any work.
			if (m_Direction != RectTransform.Axis.Horizontal)
				return;

			SetLayout();
		}

		public void SetLayoutVertical()
		{
			if (m_Direction != RectTransform.Axis.Vertical)
				return;

			SetLayout();
		}
		#endregion

		/// <summary>
		/// Along its own direction the axis reports its graduations; across it, the axis reports
		/// only the anchor value, refreshed on every call.
		/// </summary>
		protected override IReadOnlyList<float> GetGraduationsSelf(RectTransform.Axis axis)
		{
			if (axis == m_Direction)
			{
				return graduations;
			}
			else
			{
				if (m_AnchorList == null)
				{
					m_AnchorList = new List<float> { m_Anchor };
					m_AnchorListReadOnly = m_AnchorList.AsReadOnly();
				}
				else
				{
					m_AnchorList[0] = m_Anchor;
				}

				return m_AnchorListReadOnly;
			}
		}

		public override bool IsDefinedAlongAxis(RectTransform.Axis axis)
		{
			return true;
		}

		public override bool IsFullSpanAlongAxis(RectTransform.Axis axis)
		{
			return axis == m_Direction;
		}

		#region ISerializationCallbackReceiver
		void ISerializationCallbackReceiver.OnBeforeSerialize() { }

		void ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			// Rebuilt after deserialization, as the list itself is replaced.
			m_GraduationLabelsReadOnly = m_GraduationLabels.AsReadOnly();
		}
		#endregion
	}
}
