/*
 * Arranges message types into a tree keyed by header type, with each type placed under nodes for
 * its chain of parent groups. The constructor walks that chain from the outermost group, reusing
 * or creating group nodes, and then adds a leaf for the type. Traverse walks the tree depth-first,
 * wrapping each group's children in begin and end callbacks and visiting each message type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valvalix.HardwareAPI.Protocol
{
	public class MessageTypeTree
	{
		/// <summary>
		/// Keyed by header type; Dictionary.Add throws if two siblings share a header type.
		/// </summary>
		protected internal Dictionary<HeaderType, MessageTypeTree> m_Children;

		public IQualified qualifier { get; }
		public IEnumerable<MessageTypeTree> children { get { return m_Children.Values; } }

		private MessageTypeTree()
		{
			m_Children = new Dictionary<HeaderType, MessageTypeTree>();
		}

		private MessageTypeTree(IQualified qualifier) : this()
		{
			this.qualifier = qualifier;
		}

		public MessageTypeTree(IEnumerable<MessageType> messageTypes) : this()
		{
			var parentGroupList = new List<MessageTypeGroup>();

			foreach(var messageType in messageTypes)
			{
				// Find the group chain for this message type.
				parentGroupList.Clear();

				var ancestorGroup = messageType.group;
				while(ancestorGroup != null)
				{
					// Inserting at the front leaves the list ordered outermost group first.
					parentGroupList.Insert(0, ancestorGroup);
					ancestorGroup = ancestorGroup.group;
				}

				// Traverse down the list of groups to find (or create) the group nodes.
				var traversalPointer = this;

				for(int i = 0; i < parentGroupList.Count; ++i)
				{
					var group = parentGroupList[i];

					MessageTypeTree node;
					// Groups are matched by header type alone, so two group objects with the same
					// header type share one node.
					var found = traversalPointer.m_Children.TryGetValue(group.headerType, out node);

					if(!found)
					{
						node = new MessageTypeTree(group);
						traversalPointer.m_Children.Add(group.headerType, node);
					}
					else if(node.qualifier is MessageType)
					{
						// A message type already holds this header type at this level, so the
						// group cannot go here; the message shows the path with the clashing
						// header bracketed, e.g. A/[B].
						throw new Exception("Header type " + string.Join("/", Enumerable.Range(0, i).Select(x => parentGroupList[x].headerType.name).Append("[" + group.headerType.name + "]")) + " not available.");
					}

					traversalPointer = node;
				}

				// Add the message type node.
				var messageTypeNode = new MessageTypeTree(messageType);
				traversalPointer.m_Children.Add(messageType.headerType, messageTypeNode);
			}
		}

		private void Traverse(MessageTypeTree tree, Action<MessageTypeGroup> beginGroupCallback, Action<MessageType> visitMessageTypeCallback, Action endGroupCallback)
		{
			foreach(var messageTypeTree in tree.m_Children.Values)
			{
				if(messageTypeTree.qualifier == null)
				{
					throw new NullReferenceException("qualifier cannot be null.");
				}

				var messageType = messageTypeTree.qualifier as MessageType;

				if(messageType != null)
				{
					visitMessageTypeCallback(messageType);
				}
				else if(messageTypeTree.qualifier is MessageTypeGroup)
				{
					beginGroupCallback(messageTypeTree.qualifier as MessageTypeGroup);
					// Recursion keeps begin and end calls nested the same way as the groups.
					Traverse(messageTypeTree, beginGroupCallback, visitMessageTypeCallback, endGroupCallback);
					endGroupCallback();
				}
			}
		}

		public void Traverse(Action<MessageTypeGroup> beginGroupCallback, Action<MessageType> visitMessageTypeCallback, Action endGroupCallback)
		{
			Traverse(this, beginGroupCallback, visitMessageTypeCallback, endGroupCallback);
		}
	}
}
