using System;
using System.Reflection;

namespace VALDATRO.UserProfileFilters
{
    public class ReflectionHelper
    {

        /// <summary>
        /// Creates an instance of a generic typeof(generic) using the innerType as its type parameter
        /// </summary>
        public static object CreateGeneric(Type generic, Type innerType, params object[] args)
        {
            // generic must be an open generic type definition with exactly one type parameter.
            Type specificType = generic.MakeGenericType(new System.Type[] { innerType });
            return Activator.CreateInstance(specificType, args);
        }


        public static void SetPropertyValue(object target, Type objType, string propertyName, object propertyValue)
        {
            PropertyInfo prop = objType.GetProperty(propertyName,
                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            prop.SetValue(target, propertyValue, null);
        }

        public static object GetEnumValue(Type enumType, string value)
        {
            // With no matching name, the result stays the zero value of enumType.
            object obj = Activator.CreateInstance(enumType);

            //Iterate through all fields of the enum and set when we have a match
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                if (field.FieldType.IsEnum &&
                    field.Name.Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    // This yields the underlying integral value rather than an enum-typed box; a
                    // later name that also matches ignoring case replaces an earlier one.
                    obj = field.GetRawConstantValue();
                }
            }
            return obj;
        }
    }
}
