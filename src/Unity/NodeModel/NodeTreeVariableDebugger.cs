/*
 * Watches variables of the expression resolution context that a NodeTreeVisualizer rebuilds, and
 * shows each value in an Inspector list. Each time the visualizer raises onRepopulateContext, Bind
 * drops the old watches, can refill the list from the context's variables, and registers a
 * callback per entry that caches the value and can log it or pause the editor. During play,
 * OnValidate rebinds when an entry was added or failed to bind.
 */
using Valvalix.Models;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Valvalix.Unity.NodeModel
{
	/// <summary>
	/// Add this in the Inspector to watch the value of a variable defined in the NodeTree. Logs the value.
	/// </summary>
	[AddComponentMenu("tAPI/Visualization/Variable Debugger")]
	public class NodeTreeVariableDebugger : MonoBehaviour
	{
		[SerializeField] private NodeTreeVisualizer m_NodeTreeVisualizer;
		public NodeTreeVisualizer target => m_NodeTreeVisualizer;
		/// <summary>
		/// Latest value per variable, filled by watch callbacks; GetCachedValue returns null for
		/// unknown or cleared names.
		/// </summary>
		private Dictionary<string, object> m_Cache = new Dictionary<string, object>();
		private Valvalix.Models.NodeModel.ExpressionResolutionContext m_BoundExpressionResolutionContext;
		private Dictionary<string, Action<object>> m_Bindings = new Dictionary<string, Action<object>>();

		[Space]
		[SerializeField] private bool m_AutoRefreshWatchList;
		[SerializeField] private List<Watch> m_WatchList;

		public object GetCachedValue(string variable)
		{
			return m_Cache.TryGetValue(variable, out var value) ? value : null;
		}

		private bool BindingsAreDirty()
		{
			if (m_BoundExpressionResolutionContext != null)
			{
				foreach (var watch in m_WatchList)
				{
					// An entry is dirty when it is unbound or its variable has no callback, as
					// with a row just added in the Inspector.
					if (!watch.bound || !m_Bindings.ContainsKey(watch.variable))
					{
						return true;
					}
				}
			}
			return false;
		}

		private void ClearCache()
		{
			m_Cache.Clear();
		}

		private void ClearBindings()
		{
			// Unwatching goes through the context the watches were added to.
			foreach (var kvp in m_Bindings)
			{
				m_BoundExpressionResolutionContext.ClearVariableWatch(kvp.Key, kvp.Value);
			}
			foreach (var watch in m_WatchList)
			{
				watch.bound = false;
				watch.value = null;
			}
			m_Bindings.Clear();
		}

		private void Bind(Valvalix.Models.NodeModel.ExpressionResolutionContext expressionResolutionContext)
		{
			ClearCache();
			ClearBindings();
			if (m_AutoRefreshWatchList)
			{
				// Auto refresh replaces the whole list, dropping each entry's log and break
				// settings.
				m_WatchList.Clear();
				foreach (var variable in expressionResolutionContext.variables)
				{
					m_WatchList.Add(new Watch()
					{
						variable = variable,
					});
				}
			}
			foreach (var watch in m_WatchList)
			{
				// Each callback captures its own Watch, so it keeps updating that entry's row.
				var action = new Action<object>( value =>
				{
					m_Cache[watch.variable] = value;
					watch.value = value?.ToString() ?? "null";
					if (watch.@break)
					{
						// Debug.Break pauses the editor; the value is then logged as an exception
						// so it appears with a stack trace.
						Debug.Break();
						Debug.LogException(new Exception($"{watch.variable} = {value}"));
					}
					else if (watch.log)
					{
						Debug.Log(new Exception($"{watch.variable} = {value}"));
					}
				});
				// AddVariableWatch may throw InvalidOperationException; the watch then stays
				// unbound and is retried on the next OnValidate. A variable already watched throws
				// ArgumentException from Dictionary.Add before it is watched twice, and that watch
				// stays unbound.
				try
				{
					m_Bindings.Add(watch.variable, action);
					expressionResolutionContext.AddVariableWatch(watch.variable, action);
					watch.bound = true;
					// The current value is shown at bind time instead of waiting for the next
					// change.
					if (expressionResolutionContext.TryGetValue(watch.variable, Valvalix.Models.NodeModel.ExpressionResolutionClass.Variable, out var value))
					{
						watch.value = value?.ToString() ?? "null";
					}
				}
				catch (InvalidOperationException) { }
				catch (ArgumentException) { }
				watch.owner = this;
			}
			m_BoundExpressionResolutionContext = expressionResolutionContext;
		}

		[Serializable]
		public class Watch
		{
			public NodeTreeVariableDebugger owner;
			public bool bound;
			public string variable;
			public string value;
			public string input;
			public bool log;
			public bool @break;
		}

		private void OnValidate()
		{
			if (Application.isPlaying && BindingsAreDirty())
			{
				// Rebinds to the same context with the edited list; before the first Bind the
				// context is null and nothing is dirty.
				Bind(m_BoundExpressionResolutionContext);
			}
		}

		private void Awake()
		{
			m_NodeTreeVisualizer.onRepopulateContext.AddListener(() =>
			{
				Bind(m_NodeTreeVisualizer.context.expressionResolutionContext);
			});
		}
	}
}
