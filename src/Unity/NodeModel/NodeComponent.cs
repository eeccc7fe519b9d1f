using Valvalix.Models.NodeModel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Valvalix.Unity.NodeModel
{
	/// <summary>
	/// Holds a node and its expression context and rebuilds graphics at most once per frame, in
	/// LateUpdate, after any change marks it dirty.
	/// </summary>
	public class NodeComponent : MonoBehaviour, INodeComponent
	{
		[SerializeField] protected Node m_Node;
		[SerializeField] private UnityEvent m_OnUpdateGraphics = new UnityEvent();
		private bool m_GraphicsAreDirty;

		public ExpressionResolutionContext expressionResolutionContext { get; private set; }

		public Node node => m_Node;

		public UnityEvent onUpdateGraphics => m_OnUpdateGraphics;

		/// <summary>
		/// Changing context marks everything dirty so graphics are redrawn against the new values.
		/// </summary>
		protected virtual void OnSetExpressionResolutionContext()
		{
			SetAllDirty();
		}

		public void SetExpressonResolutionContext(ExpressionResolutionContext expressionResolutionContext)
		{
			this.expressionResolutionContext = expressionResolutionContext;
			OnSetExpressionResolutionContext();
		}

		protected void SetGraphicsDirty()
		{
			m_GraphicsAreDirty = true;
		}

		protected virtual void SetAllDirty()
		{
			SetGraphicsDirty();
		}

		protected virtual void OnSetNode()
		{
			SetAllDirty();
		}

		public virtual void SetNode(Node node)
		{
			m_Node = node;
			OnSetNode();
		}

		/// <summary>
		/// Overrides must call the base, or the dirty flag stays set and graphics redraw every
		/// frame.
		/// </summary>
		protected virtual void UpdateGraphics()
		{
			m_GraphicsAreDirty = false;
		}

		protected virtual void Update()
		{

		}

		protected virtual void LateUpdate()
		{
			// The event fires after UpdateGraphics so listeners see the updated state.
			if (m_GraphicsAreDirty)
			{
				UpdateGraphics();
				m_OnUpdateGraphics.Invoke();
			}
		}
	}

	/// <summary>
	/// Class for convenience of using a typed Node instead of a generic Node in Unity editor. It just provides a typed Node.
	/// </summary>
	public class NodeComponent<TNode> : NodeComponent, INodeComponent<TNode>
		where TNode : Node
	{
		[SerializeField] private TNode m_TypedNode;
		public new TNode node => m_TypedNode;
		/// <summary>
		/// Stores the typed node first; base.SetNode then calls OnSetNode, so overrides can already
		/// read the typed node.
		/// </summary>
		public virtual void SetNode(TNode node)
		{
			m_TypedNode = node;
			base.SetNode(node);
		}

		/// <summary>
		/// A node set through the base type is stored as the typed node too.
		/// </summary>
		public override void SetNode(Node node) => SetNode((TNode)node);
	}
}
