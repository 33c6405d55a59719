// Stand-in for SharePoint Server 2010's User Profile sync engine (Microsoft.Office.Server.UserProfiles.Synchronization):
// the connected directory's DSML schema, read from a file, and the exclusion filter sets built on it.
//   <directory-schema>
//     <class id="user"><attribute ref="#department" /></class>
//     <attribute-type id="department" single-value="true"><name>department</name><syntax>String</syntax></attribute-type>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Server.UserProfiles.Synchronization
{
    public class DSML
    {
        private readonly XElement schema;

        public DSML(string schemaFile)
        {
            this.schema = XElement.Load(schemaFile);
        }

        public DSMLObject FindObjectDefinition(string objectClass)
        {
            DSMLObject definition = new DSMLObject();
            foreach (XElement attribute in this.schema.Elements("class").Where(c => (string)c.Attribute("id") == objectClass).Elements("attribute"))
            {
                string id = ((string)attribute.Attribute("ref")).TrimStart('#');
                definition.AllAttributes[id] = this.schema.Elements("attribute-type").Any(a => (string)a.Attribute("id") == id && (string)a.Attribute("single-value") == "false");
            }
            return definition;
        }

        internal DSMLAttribute FindAttributeDefinitionById(string id)
        {
            XElement definition = this.schema.Elements("attribute-type").FirstOrDefault(a => (string)a.Attribute("id") == id);
            return definition == null ? null : new DSMLAttribute { Name = (string)definition.Element("name"), Syntax = (string)definition.Element("syntax") };
        }
    }

    public class DSMLObject
    {
        // Attribute id to whether it is multi-valued.
        internal Dictionary<string, bool> AllAttributes = new Dictionary<string, bool>();
    }

    public class DSMLAttribute
    {
        public string Name { get; internal set; }

        public string Syntax { get; internal set; }
    }

    public enum ExclusionFilterOperator
    {
        Equals,
        Does_not_equal,
        Starts_with,
        Does_not_start_with,
        Ends_with,
        Does_not_end_with,
        Contains,
        Does_not_contain,
        Is_present,
        Is_not_present,
        Less_than,
        Less_than_or_equal,
        Greater_than,
        Greater_than_or_equal,
        Bit_on,
        Bit_off
    }

    public class FilterSetCondition
    {
        public string CDAttribute { get; set; }

        public ExclusionFilterOperator filterOperator { get; set; }

        public string Value { get; set; }

        public bool IsNumeric { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1} '{2}'", this.CDAttribute, this.filterOperator, this.Value);
        }
    }

    public class FilterSet
    {
        public string ObjectType { get; private set; }

        public string Operator { get; private set; }

        public List<FilterSetCondition> Conditions { get; private set; }

        public FilterSet GenerateFilterSetforAndConditions(List<FilterSetCondition> conditions, string objectType)
        {
            return new FilterSet { Conditions = conditions, ObjectType = objectType, Operator = "And" };
        }

        public FilterSet GenerateFilterSetforOrConditions(List<FilterSetCondition> conditions, string objectType)
        {
            return new FilterSet { Conditions = conditions, ObjectType = objectType, Operator = "Or" };
        }

        public static bool IsFilterSetValid(FilterSet filterSet)
        {
            return !string.IsNullOrEmpty(filterSet.ObjectType) && filterSet.Conditions.Count > 0
                && filterSet.Conditions.All(c => !string.IsNullOrEmpty(c.CDAttribute));
        }
    }
}
