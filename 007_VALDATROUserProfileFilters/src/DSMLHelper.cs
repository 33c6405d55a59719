using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Office.Server.UserProfiles;

namespace VALDATRO.UserProfileFilters
{
    /// <summary>
    /// Reads attribute definitions through reflection on the DSML types of the synchronization
    /// assembly, which Connection does not expose.
    /// </summary>
    public class DSMLHelper
    {
        // Types used to access the low-level DSML classes
        private Assembly syncAssembly;
        private Type dsmlType;
        private Type dsmlObjType;
        private Type dsmlAttribType;

        // Class and assembly information
        private string TYPENAME_DSML = "Microsoft.Office.Server.UserProfiles.Synchronization.DSML";
        private string TYPENAME_DSMLOBJECT = "Microsoft.Office.Server.UserProfiles.Synchronization.DSMLObject";
        private string TYPENAME_DSMLATTRIB = "Microsoft.Office.Server.UserProfiles.Synchronization.DSMLAttribute";

        /// <summary>
        /// UPSYNC_ASSEMBLY_PATH in the environment overrides the default GAC path. LoadFile loads
        /// from exactly that path.
        /// </summary>
        private string UPSYNC_ASSEMBLY_PATH = Environment.GetEnvironmentVariable("UPSYNC_ASSEMBLY_PATH") ?? @"C:\Windows\assembly\GAC_MSIL\Microsoft.Office.Server.UserProfiles.Synchronization\14.0.0.0__71e9bce111e9429c\Microsoft.Office.Server.UserProfiles.Synchronization.dll";

        /// <summary>
        /// Load up the types we'll need from the Synchronization assembly.
        /// </summary>
        public DSMLHelper()
        {
            // Assembly.GetType returns null for an unknown name, so a wrong type name shows up
            // later as a NullReferenceException when the type is used.
            syncAssembly = Assembly.LoadFile(UPSYNC_ASSEMBLY_PATH);
            dsmlType = syncAssembly.GetType(TYPENAME_DSML);
            dsmlObjType = syncAssembly.GetType(TYPENAME_DSMLOBJECT);
            dsmlAttribType = syncAssembly.GetType(TYPENAME_DSMLATTRIB);
        }

        /// <summary>
        /// This method gets the list of attributes available from the underlying DSML type
        /// </summary>
        public List<string> GetAttributeNames(Connection connection, string objectClass)
        {
            // Access the object holding the directory service info and get the Property for Attributes
            object dsmlInstance = GetDSML(connection);
            // Keys are attribute ids; the bool is the multi-value flag, which is not used here.
            Dictionary<string, bool> attributes = GetAttributes(dsmlInstance,objectClass);

            List<string> userAttributes = new List<string>();

            // Get the MethodInfo for FindAttributeDefinitionById, to get the DSMLAttribute
            MethodInfo findAttribute = dsmlType.GetMethod("FindAttributeDefinitionById",
                                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            PropertyInfo nameProperty = dsmlAttribType.GetProperty("Name");
            PropertyInfo syntaxProperty = dsmlAttribType.GetProperty("Syntax");

            // Returns the Name of each attribute that has a definition. Attributes with no
            // definition, or whose Name cannot be read, are skipped without error.
            foreach (KeyValuePair<string, bool> kv in attributes)
            {
               // Invoke the FindAttributeDefinitionById method to get the underlying DSMLAttribute for this attribute
                var attrib = findAttribute.Invoke(dsmlInstance, new object[] { kv.Key });

                if (attrib != null)
                {
                    try
                    {
                        var name = nameProperty.GetValue(attrib, null);
                        var syntax = syntaxProperty.GetValue(attrib, null);

                        userAttributes.Add(name.ToString());
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return userAttributes;
        }

        /// <summary>
        /// Determine if the incoming attribute name is a numeric based on its underlying type, returned
        /// by the DSML
        /// </summary>
        public bool IsAttributeNumeric(Connection connection, string objectClass, string attribute)
        {
            bool value = false;

            // Access the object holding the directory service info and get the Property for Attributes
            object dsmlInstance = GetDSML(connection);
            Dictionary<string, bool> attributes = GetAttributes(dsmlInstance, objectClass);

            // Get the MethodInfo for FindAttributeDefinitionById, letting us get the DSMLAttribute
            MethodInfo findAttribute = dsmlType.GetMethod("FindAttributeDefinitionById",
                                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            PropertyInfo nameProperty = dsmlAttribType.GetProperty("Name");
            PropertyInfo syntaxProperty = dsmlAttribType.GetProperty("Syntax");

            foreach (KeyValuePair<string, bool> kv in attributes)
            {
                // Invoke the FindAttributeDefinitionById method to get the underlying DSMLAttribute for this attribute
                var attrib = findAttribute.Invoke(dsmlInstance, new object[] { kv.Key });

                if (attrib != null)
                {
                    try
                    {
                        string name = nameProperty.GetValue(attrib, null) as string;
                        object syntax = syntaxProperty.GetValue(attrib, null);

                        // The name match ignores case. If several definitions match, the last one
                        // decides. An unknown attribute gives false.
                        if (name.Equals(attribute, StringComparison.OrdinalIgnoreCase))
                        {
                            // Only the syntax "Integer" counts as numeric.
                            value = syntax.ToString().Equals("Integer");
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Gets an instance of the DSML object
        /// </summary>
        private object GetDSML(Connection connection)
        {
            // The DSML property is non-public, so the lookup includes NonPublic. A missing
            // property gives null and then a NullReferenceException.
            PropertyInfo dsmlProperty = connection.GetType().GetProperty("DSML",
                                         BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            return dsmlProperty.GetValue(connection, null);
        }

        /// <summary>
        /// Gets the attributes of a CD object type
        /// </summary>
        /// <param name="dsml">an instance of the DSML object from GetDSML()</param>
        /// <param name="objectClass">the CD objectClass for which attributes
        /// are needed</param>
        /// <returns>Dictionary<string, bool> where string is the name of the
        /// attribute, and bool indicates IsMulti value property</returns>
        private Dictionary<string, bool> GetAttributes(object dsml, string objectClass)
        {
            // No binding flags are passed, so only a public FindObjectDefinition is found, unlike
            // the other lookups here.
            MethodInfo findObjectDefinition = dsmlType.GetMethod("FindObjectDefinition");
            var syncObj = findObjectDefinition.Invoke(dsml, new object[] { objectClass });

            FieldInfo fld = dsmlObjType.GetField("AllAttributes", BindingFlags.Instance |
                             BindingFlags.Public | BindingFlags.NonPublic);

            // "as" gives null when the field holds another type, and the callers' foreach then
            // throws.
            return fld.GetValue(syncObj) as Dictionary<string, bool>;
        }
    }
}
