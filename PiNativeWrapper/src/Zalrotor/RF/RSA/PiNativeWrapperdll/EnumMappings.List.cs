using System;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public partial class EnumMappings
    {
        /// <summary>Maps the keyword an enum member names (its upper-case part is the short form) to a value.</summary>
        public void Add(Enum scpiKeyword, string enumStringRep)
        {
            Map.Add(scpiKeyword.ToString(), enumStringRep);
        }

        /// <summary>The parser's keyword list: the map's keywords, against which character data is checked.</summary>
        public static unsafe EnumListSrun* CreateFromStringMapping(StringMapping map)
        {
            EnumListSrun* list = PiNative.ConstructEnumList((EnumListSrun*)PiNative.@new(PiNative.EnumListSize), new sbyte*[0]);
            foreach (string keyword in map.Keys)
            {
                sbyte* text = PiNative.NewString(keyword);
                PiNative.EnumListAddItem(list, text);
                PiNative.delete(text);
            }
            return list;
        }
    }
}
