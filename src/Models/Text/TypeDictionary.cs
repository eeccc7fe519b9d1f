/*
 * Looks up Type objects by string key. Registering a Type stores it under its Name and, by
 * default, also under the lowercase form of that name.
 */
using System;
using System.Collections.Generic;

namespace Valvalix.Models.Text
{
	public class TypeDictionary
	{
		private readonly Dictionary<string, Type> m_Dictionary;


		public TypeDictionary()
		{
			m_Dictionary = new Dictionary<string, Type>();
		}


		public void Add(string key, Type type)
		{
			m_Dictionary.Add(key, type);
		}
		
		/// <summary>
		/// A type named Vector is stored under Vector and vector, and lookups are case-sensitive,
		/// so VECTOR finds nothing. Dictionary.Add throws on a repeated key, so this throws when
		/// includeLowercase is true and the name is already all lowercase.
		/// </summary>
		public void Add(Type type, bool includeLowercase = true)
		{
			Add(type.Name, type);
			if (includeLowercase)
				Add(type.Name.ToLowerInvariant(), type);
		}
		
		public bool TryGetType(string key, out Type type)
		{
			return m_Dictionary.TryGetValue(key, out type);
		}
	}
}
