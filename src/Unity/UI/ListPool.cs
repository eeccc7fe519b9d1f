using System.Collections.Generic;
using UnityEngine.Events;


namespace Valvalix.Unity.UI {
	/// <summary>
	/// The pool's second callback empties each list; a list passed to Release must not be used
	/// afterwards.
	/// </summary>
	internal static class ListPool<T> {
		private static readonly ObjectPool<List<T>> m_ListPool = new ObjectPool<List<T>>(null, l => Clear(l));
		private static void Clear(List<T> l) { l.Clear(); }
		public static List<T> Get() { return m_ListPool.Get(); }
		public static void Release(List<T> toRelease) { m_ListPool.Release(toRelease); }
	}

}
