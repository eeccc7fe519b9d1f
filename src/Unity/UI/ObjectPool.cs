using System.Collections.Generic;
using UnityEngine.Events;

namespace Valvalix.Unity.UI {
	/// <summary>
	/// Keeps released objects for reuse; Get makes a new one when none is kept. The callbacks run on
	/// each object as it is handed out and as it is released.
	/// </summary>
	internal class ObjectPool<T> where T : new() {
		private readonly Stack<T> m_Stack = new Stack<T>();
		private readonly UnityAction<T> m_ActionOnGet;
		private readonly UnityAction<T> m_ActionOnRelease;

		public ObjectPool(UnityAction<T> actionOnGet, UnityAction<T> actionOnRelease) {
			m_ActionOnGet = actionOnGet;
			m_ActionOnRelease = actionOnRelease;
		}

		public T Get() {
			T element = m_Stack.Count == 0 ? new T() : m_Stack.Pop();
			m_ActionOnGet?.Invoke(element);
			return element;
		}

		public void Release(T element) {
			m_ActionOnRelease?.Invoke(element);
			m_Stack.Push(element);
		}
	}
}
