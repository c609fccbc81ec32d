using System;

namespace Zalrotor.RF.RSA.Shared
{
    public class ISDBHelpers
    {
        private ISDBHelpers()
        {
        }

        // Looks up an enum value by its name, for use where enums cannot be remoted.
        public static object GetEnumFromString(Type enumType, string enumValueName)
        {
            object es = null;
            if (enumValueName != null)
            {
                string[] names = Enum.GetNames(enumType);
                int index = Array.IndexOf(names, enumValueName);
                if (index >= 0)
                {
                    es = Enum.GetValues(enumType).GetValue(index);
                }
            }
            return es;
        }
    }
}
