using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Server.UserProfiles;

namespace VALDATRO.UserProfileFilters
{
    /// <summary>
    /// Builds FilterSetCondition and FilterSet objects of the synchronization assembly through
    /// reflection and applies them to a Connection. _cdObjectType is the CD object class used
    /// throughout.
    /// </summary>
    public class Filters
    {
        /// <summary>
        /// Define the back-end filter operators
        /// </summary>
        public enum FilterOperator
        {
            /// <summary>
            /// Member names are passed as strings to look up ExclusionFilterOperator values, so
            /// renaming one breaks that lookup. True and False are not sent as themselves; see
            /// CreateFilterSetCondition.
            /// </summary>
            Bit_off,
            Bit_on,
            Contains,
            Does_not_contain,
            Does_not_end_with,
            Does_not_equal,
            Does_not_start_with,
            Ends_with,
            Equals,
            False,
            Greater_than,
            Greater_than_or_equal,
            Is_not_present,
            Is_present,
            Less_than,
            Less_than_or_equal,
            Starts_with,
            True
        }

        private Assembly _userProfileSyncAssembly;

        private Type _filterSetConditionType;
        private Type _filterSetType;
        private Type _exclustionFilterOpType;

        private string _cdObjectType;

        private string TYPENAME_FILTERSETCONDITION = "Microsoft.Office.Server.UserProfiles.Synchronization.FilterSetCondition";
        private string TYPENAME_FILTERSET = "Microsoft.Office.Server.UserProfiles.Synchronization.FilterSet";
        private string TYPENAME_EXCLUSIONFILTEROPERATOR = "Microsoft.Office.Server.UserProfiles.Synchronization.ExclusionFilterOperator";
        private string UPSYNC_ASSEMBLY_PATH = Environment.GetEnvironmentVariable("UPSYNC_ASSEMBLY_PATH") ?? @"C:\Windows\assembly\GAC_MSIL\Microsoft.Office.Server.UserProfiles.Synchronization\14.0.0.0__71e9bce111e9429c\Microsoft.Office.Server.UserProfiles.Synchronization.dll";

        /// <summary>
        /// Constructor.
        /// </summary>
        public Filters(string cdObjectType)
        {
            _userProfileSyncAssembly = Assembly.LoadFile(UPSYNC_ASSEMBLY_PATH);
            _filterSetConditionType = _userProfileSyncAssembly.GetType(TYPENAME_FILTERSETCONDITION);
            _filterSetType = _userProfileSyncAssembly.GetType(TYPENAME_FILTERSET);
            _exclustionFilterOpType = _userProfileSyncAssembly.GetType(TYPENAME_EXCLUSIONFILTEROPERATOR);
            _cdObjectType = cdObjectType;
        }

  

        /// <summary>
        /// The underlying type used to represent FilterSetCondition, needed
        /// by the generic List<> that will hold one or more FilterSetConditions
        /// </summary>
        public Type FilterSetConditionType {
            get { return _filterSetConditionType; }
        }

        /// <summary>
        /// The underlying type used to represent FilterSet
        /// </summary>
        public Type FilterSetType
        {
            get { return _filterSetType;}
        }

        /// <summary>
        /// The underlying type used to represent
        /// ExclusionfilterOperator, used by ConditionSet
        /// </summary>
        public Type ExclustionFilterOperatorType
        {
            get { return _exclustionFilterOpType; }
        }

        /// <summary>
        /// Creates a new DSMLHelper for every call, which loads the assembly and reads the DSML
        /// again.
        /// </summary>
        public object CreateFilterSetCondition(Connection connection, string attribute, FilterOperator filterOperator, string value)
        {
            // Check if the user profile attribute is numeric in the underlying type (DSML)
            // This feature is not exposed by the Connection COM wrapper
            DSMLHelper helper = new DSMLHelper();
            bool isUserAttribNumeric = helper.IsAttributeNumeric(connection, _cdObjectType, attribute);

            // Delegate the rest to another method
            return CreateFilterSetCondition(attribute, filterOperator, value, isUserAttribNumeric);
        }

        /// <summary>
        /// This is overloaded method that provides a way to create a filterset condition where the
        /// check for numerical attribute has been previously determined
        /// </summary>
        public object CreateFilterSetCondition(string attribute, FilterOperator filterOperator, string value, bool isUserAttribNumeric)
        {
            // Generate a filter set condition ala FilterSetCondition();
            object fsc = Activator.CreateInstance(FilterSetConditionType);

            // Set the values for: CDAttribute, filterOperator, Value, IsNumeric
            ReflectionHelper.SetPropertyValue(fsc, FilterSetConditionType, "CDAttribute", attribute);

            object efOperator = ReflectionHelper.GetEnumValue(ExclustionFilterOperatorType, filterOperator.ToString());
            // Set for every operator first; True and False overwrite it below.
            ReflectionHelper.SetPropertyValue(fsc, FilterSetConditionType, "filterOperator", efOperator);

            // Presence tests take an empty value, and the value argument is ignored.
            if (filterOperator.Equals(FilterOperator.Is_present) || filterOperator.Equals(FilterOperator.Is_not_present))
            {
                ReflectionHelper.SetPropertyValue(fsc, FilterSetConditionType, "Value", string.Empty);
            }
            else if (filterOperator.Equals(FilterOperator.True) || filterOperator.Equals(FilterOperator.False))
            {
                // True and False are sent as Equals with the value "true" or "false". For example,
                // False becomes Equals with "false".
                ReflectionHelper.SetPropertyValue(fsc, FilterSetConditionType, "Value", GetOperatorString(filterOperator.ToString()));

                efOperator = ReflectionHelper.GetEnumValue(ExclustionFilterOperatorType, FilterOperator.Equals.ToString());
                ReflectionHelper.SetPropertyValue(fsc, FilterSetConditionType, "filterOperator", efOperator);
            }
            else
            {
                ReflectionHelper.SetPropertyValue(fsc, FilterSetConditionType, "Value", value);
            }

            // IsNumeric is set for every operator, including presence and boolean tests.
            ReflectionHelper.SetPropertyValue(fsc, FilterSetConditionType, "IsNumeric", isUserAttribNumeric);

            return fsc;
        }

        /// <summary>
        /// Or picks the Or method and every other value picks the And method. The conditions are
        /// copied into a List&lt;FilterSetCondition&gt; built at run time, because the target
        /// method takes that typed list. IList.Add throws ArgumentException for an item of another
        /// type.
        /// </summary>
        public object GenerateFilterSetForConditions(IList<object> filterConditionsList, FilterSetOperator andOr)
        {
            MethodInfo fs = null;
            if (andOr == FilterSetOperator.Or)
            {
                fs = FilterSetType.GetMethod("GenerateFilterSetforOrConditions", BindingFlags.Instance | BindingFlags.Static | 
                                                                       BindingFlags.Public | BindingFlags.NonPublic);                                                               

            }
            else
            {

                fs = FilterSetType.GetMethod("GenerateFilterSetforAndConditions", BindingFlags.Instance | BindingFlags.Static | 
                                                                       BindingFlags.Public | BindingFlags.NonPublic);
            }

            // create and instance of the class we want to construct
            object f = Activator.CreateInstance(FilterSetType);

            Type gType = typeof(List<>);
            object gList = ReflectionHelper.CreateGeneric(gType, FilterSetConditionType);

            IList list = gList as IList;
            foreach (object cond in filterConditionsList)
            {
                list.Add(cond);
            }

            // Invoked on a fresh FilterSet; a static method ignores that target.
            return fs.Invoke(f, new object[] { gList , _cdObjectType});
        }

        /// <summary>
        /// Null sets and sets that fail IsFilterSetValid are skipped without error. Each set is
        /// passed both as target and as argument, so the call works whether the method is static or
        /// instance.
        /// </summary>
        public void SetExclusionFilters(Connection connection, params object[] filterSets)
        {
            // Validate all incoming filterSets using IsFilterSetValid()
            MethodInfo isValid = FilterSetType.GetMethod("IsFilterSetValid", BindingFlags.Instance | BindingFlags.Static |
                                                                   BindingFlags.Public | BindingFlags.NonPublic);

            // create and instance of the List<FilterSet> we need to accept all the filtersets
            Type gType = typeof(List<>);
            object gList = ReflectionHelper.CreateGeneric(gType, FilterSetType);

            IList list = gList as IList;
            foreach (object fSet in filterSets)
            {
                if (fSet != null && (bool)isValid.Invoke(fSet, new object[] { fSet }))
                {
                    list.Add(fSet);
                }
            }

            // There may be valid filter sets, if no exceptions were thrown during validation
            if (list.Count > 0)
            {
                // Invoke Connection.SetExclusionFilters
                MethodInfo sef = connection.GetType().GetMethod("SetExclusionFilters", BindingFlags.Instance | 
                                                                     BindingFlags.Public | BindingFlags.NonPublic);

                sef.Invoke(connection, new object[] { gList });
            }           
        }

        /// <summary>
        /// Translates conditions from UI equivalent to CD backend
        /// </summary>
       private string GetOperatorString(string conditionOperator)
       {
            switch (conditionOperator)
            {
                case "Equals":
                    return "equality";
                case "Does_not_equal":
                    return "inequality";
                case "Starts_with":
                    return "substring-start";
                case "Does_not_start_with":
                    return "not-substring-start";
                case "Ends_with":
                    return "substring-end";
                case "Does_not_end_with":
                    return "not-substring-end";
                case "Contains":
                    return "substring-any";
                case "Does_not_contain":
                    return "not-substring-any";
                case "Is_present":
                    return "present";
                case "Is_not_present":
                    return "not-present";
                case "Less_than":
                    return "less-than";
                case "Less_than_or_equal":
                    return "less-than-or-equal";
                case "Greater_than":
                    return "greater-than";
                case "Greater_than_or_equal":
                    return "greater-than-or-equal";
                case "Bit_on":
                    return "bit-on";
                case "Bit_off":
                    return "bit-off";
                case "True":
                    return "true";
                case "False":
                    return "false";
                default:
                    return "equality";
            }  
        }

        /// <summary>
        /// The possible operators for AND/OR when combining a list
        /// of filter conditions into FilterSet
        /// </summary>
        public enum FilterSetOperator
        {
            /// <summary>
            /// And is the default value (0) of this enum.
            /// </summary>
            And,
            Or
        }
    }
}
