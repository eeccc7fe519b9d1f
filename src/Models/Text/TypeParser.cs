/*
 * Maps a type name to a Type through the supplied type dictionary. On a miss, it returns false
 * without assigning output after Clear.
 */
using System;

namespace Valvalix.Models.Text
{
    public class TypeParser : TextParser<Type>
    {
        private readonly TypeDictionary m_TypeLookup;

        public TypeParser(TypeDictionary typeLookup)
        {
            m_TypeLookup = typeLookup;
        }

        public override bool TryParse(string value)
        {
            Clear();

            if(m_TypeLookup.TryGetType(value, out Type type))
            {
                m_Output = type;
                return true;
            }

            return false;
        }
    }
}
