/*
 * Keeps a static pool of List<T> for each element type, handing lists out and taking them back
 * through one ObjectPool that is given a list-clearing callback.
 */
using System.Collections.Generic;
using UnityEngine.Events;


namespace Valvalix.Unity.UI {
	internal static class ListPool<T> {
		private static readonly ObjectPool<List<T>> s_ListPool = new ObjectPool<List<T>>(null, l => Clear(l));
		private static void Clear(List<T> l) { l.Clear(); }
		public static List<T> Get() { return s_ListPool.Get(); }
		public static void Release(List<T> toRelease) { s_ListPool.Release(toRelease); }
	}

}
