/*
 * Holds a parsed node tree on a Unity component and announces it through a UnityEvent. The generic
 * subclass creates its parser on the first parse, runs it on the input, stores its output, logs
 * the parser's warnings and errors, then raises onNodeTreeAvailable. Messages are grouped by
 * timestamp in a sorted list so they print in time order.
 */
using Valvalix.Models;
using Valvalix.Models.NodeModel;
using Valvalix.Models.NodeModel.Text;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Valvalix.Unity.NodeModel
{
	public abstract class NodeTreeProvider : MonoBehaviour
	{
		protected INodeTree m_NodeTree;
		[SerializeField] private UnityEvent<INodeTree> m_OnNodeTreeAvailable = new UnityEvent<INodeTree>();
		/// <summary>
		/// Created on the first LogMessages call, before AddMessages uses it.
		/// </summary>
		private SortedList<DateTime, List<(string message, int level)>> m_Messages;

		public INodeTree tree => m_NodeTree;

		public UnityEvent<INodeTree> onNodeTreeAvailable => m_OnNodeTreeAvailable;

		private void AddMessages(IEnumerable<(DateTime time, string text)> messages, int level)
		{
			foreach (var kvp in messages)
			{
				if (!m_Messages.TryGetValue(kvp.time, out var values))
				{
					values = new List<(string message, int level)>();
					m_Messages.Add(kvp.time, values);
				}
				// Each message is split into lines; a "\r\n" ending also yields an empty line
				// between the parts.
				var lines = kvp.text.Split('\n', '\r');
				foreach (var line in lines)
				{
					values.Add((line, level));
				}
			}
		}

		private void LogMessages()
		{
			foreach (var value in m_Messages.Values)
			{
				foreach (var tuple in value)
				{
					// Stored lines already hold no line breaks, so this split yields each line
					// unchanged.
					var lines = tuple.message.Split('\n', '\r');
					foreach (var line in lines)
					{
						switch (tuple.level)
						{
							// Levels other than these three are not logged.
							case (int)LogLevel.Log:
								Debug.Log($"{nameof(XmlNodeTreeParser)}: {line}");
								break;
							case (int)LogLevel.Warning:
								Debug.LogWarning($"{nameof(XmlNodeTreeParser)} warning: {line}");
								break;
							case (int)LogLevel.Error:
								Debug.LogError($"{nameof(XmlNodeTreeParser)} error: {line}");
								break;
						}
					}
				}
			}
		}

		protected void LogMessages(Faultable faultable, bool clear = true)
		{
			if (m_Messages == null)
			{
				m_Messages = new SortedList<DateTime, List<(string message, int level)>>();
			}
			else if (clear)
			{
				// With clear false, older messages stay and are logged again along with the new
				// ones.
				m_Messages.Clear();
			}
			AddMessages(faultable.warnings, (int)LogLevel.Warning);
			AddMessages(faultable.errors, (int)LogLevel.Error);
			LogMessages();
		}

		protected void OnNodeTreeAvailable()
		{
			m_OnNodeTreeAvailable.Invoke(m_NodeTree);
		}
	}

	public abstract class NodeTreeProvider<TInput, TParser> : NodeTreeProvider
		where TParser : Faultable, INodeTreeParser<TInput>
	{
		protected TParser m_NodeTreeParser;

		protected abstract TParser InitializeParser();

		protected void ParseNodeTree(TInput input)
		{
			if (m_NodeTreeParser == null)
			{
				m_NodeTreeParser = InitializeParser();
			}
			m_NodeTreeParser.TryParse(input);
			// Output is taken whatever TryParse returned, so a failed parse still publishes the
			// parser's output.
			m_NodeTree = m_NodeTreeParser.output;
			OnParseNodeTree(m_NodeTreeParser.output);
			OnNodeTreeAvailable();
		}

		protected virtual void OnParseNodeTree(INodeTree tree)
		{
			LogMessages(m_NodeTreeParser);
		}
	}
}
