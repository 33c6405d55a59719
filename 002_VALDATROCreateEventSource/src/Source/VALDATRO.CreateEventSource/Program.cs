/*
 * Command-line tool that adds, removes or lists diagnostics areas and their categories in a
 * SharePoint site's configuration, and deletes a removed area's Windows event source. Main checks
 * the verb (ADD, REMOVE or SEARCH, in any case) and the site URL, gets an IConfigManager from the
 * SharePoint service locator, points it at the site's root web and builds the area collection from
 * it. ADD and REMOVE change that collection through the private helpers, each of which saves the
 * configuration itself. Every valid verb then prints the event log state and each area with its
 * categories.
 */
using System;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.SharePoint.Common.Configuration;
using Microsoft.Practices.SharePoint.Common.Logging;
using Microsoft.Practices.SharePoint.Common.ServiceLocation;
using Microsoft.SharePoint;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace VALDATRO.CreateEventSource
{
    class Program
    {
        static void Main(string[] args)
        {
            // Becomes false only when there are fewer than two arguments or the verb is unknown;
            // ADD with fewer than four or REMOVE with fewer than three arguments just lists, with
            // no error.
            bool isValid = true;

            if (args.Length >= 2)
            {
                List<string> cmds = new List<string>();
                cmds.Add("ADD");
                cmds.Add("REMOVE");
                cmds.Add("SEARCH");

                string opType = args[0].Trim();

                // The verb is upper-cased before the lookup, so "add" matches ADD.
                if (!cmds.Contains(opType.ToUpper()))
                {
                    isValid = false;
                }
                else
                {
                    string sharePointSiteName = args[1].Trim();
                    
                    IServiceLocator locator = SharePointServiceLocator.GetCurrent();
                    IConfigManager configManager = locator.GetInstance<IConfigManager>();

                    using (SPSite site = new SPSite(sharePointSiteName))
                    {
                        // Set before the area collection below is built from the config manager,
                        // so it works on this site's root web.
                        configManager.SetWeb(site.RootWeb);
                        
                        DiagnosticsAreaCollection dacStore = new DiagnosticsAreaCollection(configManager);

                        string areaName = string.Empty;
                        string categoryName = string.Empty;

                        if (opType.ToUpper() == "ADD" && args.Length >= 4)
                        {
                            areaName = args[2];
                            categoryName = args[3];

                            Program.AddArea(dacStore, areaName, categoryName);

                            // Registers any new DiagnosticAreas that have been added to the configuration since the last time the method was called.
                            DiagnosticsAreaEventSource.EnsureConfiguredAreasRegistered();
                        }
                        if (opType.ToUpper() == "REMOVE" && args.Length >= 3)
                        {
                            areaName = args[2];
                            if (args.Length >= 4)
                            {
                                categoryName = args[3];
                            }
                            // With no fourth argument categoryName stays empty, so the whole area
                            // is removed with its event source; otherwise only that category goes.
                            if (string.IsNullOrEmpty(categoryName))
                            {
                                Program.RemoveArea(dacStore, areaName);
                                // Checked first because deleting a source that does not exist
                                // throws.
                                if (EventLog.SourceExists(areaName))
                                {
                                    EventLog.DeleteEventSource(areaName);
                                }
                            }
                            else
                            {
                                Program.RemoveCategory(dacStore, areaName, categoryName);
                            }
                        }

                        // This listing runs for every valid verb; for SEARCH it is the only work
                        // done.
                        Console.WriteLine("Event Log: Event Log Name = {0}; Exist = {1}",
                            "SharePoint Event Log", EventLog.Exists("SharePoint Event Log"));
                        foreach (DiagnosticsArea item in dacStore)
                        {
                            Console.WriteLine("Event Log: Area Name = {0}; Exist = {1}", item.Name, EventLog.SourceExists(item.Name));
                            Console.WriteLine("SP: Area Name = {0}; Category Count = {1}", item.Name, item.DiagnosticsCategories.Count.ToString());
                            if (item.DiagnosticsCategories.Count > 0)
                            {
                                // Category indexes restart at 0 for each area.
                                int i = 0;
                                foreach (DiagnosticsCategory cate in item.DiagnosticsCategories)
                                {
                                    Console.WriteLine("\tCategory[{0}] Name = {1}", i++, cate.Name);
                                }
                            }
                        }                           
                    }

                }
            }
            else
            {
                isValid = false;
            }

            if (!isValid)
            {
                Console.WriteLine("Parameters Error.");
            }
        }

        /// <summary>
        /// Does nothing when no area matches the name after trimming and upper-casing; otherwise
        /// empties the area's categories, removes the area and saves.
        /// </summary>
        private static void RemoveArea(DiagnosticsAreaCollection areas, string areaName)
        {
            if (IsExistArea(areas, areaName))
            {
                // Clear is repeated until the category count reads zero before the area itself is
                // removed.
                while (areas[areaName].DiagnosticsCategories.Count != 0)
                {
                    areas[areaName].DiagnosticsCategories.Clear();
                }
                // The area is found through the collection's name indexer, and the change is
                // persisted only by the save that follows.
                areas.RemoveAt(areas.IndexOf(areas[areaName]));
                areas.SaveConfiguration();
            }
        }

        /// <summary>
        /// Creates the area with this one category when no area name matches; otherwise adds the
        /// category to the first matching area unless one with exactly the same name is already
        /// there. Category names are compared case-sensitively, so with area "Sales" holding
        /// "Orders", AddArea("sales", "orders") keeps both categories. Saves in both cases.
        /// </summary>
        private static void AddArea(DiagnosticsAreaCollection areaCollection, string areaName, string categoryName)
        {
            int areaIndex;
            DiagnosticsArea area;
            if (!IsExistArea(areaCollection, areaName))
            {
                area = new DiagnosticsArea(areaName);
                area.DiagnosticsCategories.Add(new DiagnosticsCategory(categoryName));
                areaCollection.Add(area);
            }
            else
            {
                areaIndex = areaCollection.IndexOf(areaCollection.First(o => o.Name.Trim().ToUpper() == areaName.Trim().ToUpper()));
                if (areaCollection[areaIndex].DiagnosticsCategories.Count(o => o.Name.Equals(categoryName)) == 0)
                {
                    areaCollection[areaIndex].DiagnosticsCategories.Add(new DiagnosticsCategory(categoryName));
                }
            }

            areaCollection.SaveConfiguration();
        }

        /// <summary>
        /// Linear scan; both names are trimmed and upper-cased, so " Sales" matches "SALES".
        /// </summary>
        private static bool IsExistArea(DiagnosticsAreaCollection collection, string areaName)
        {
            foreach (DiagnosticsArea item in collection)
            {
                if (item.Name.Trim().ToUpper() == areaName.Trim().ToUpper())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes only the first category whose name matches ignoring case, e.g. "orders" removes
        /// "Orders".
        /// </summary>
        private static void RemoveCategory(DiagnosticsAreaCollection areas, string areaName, string categoryName)
        {
            int cateIndex;
            DiagnosticsArea area;
            if (IsExistArea(areas, areaName))
            {
                area = areas[areaName];
                // The count check keeps First from running on an empty or non-matching list, where
                // it would throw.
                if (area.DiagnosticsCategories.Count != 0
                    && area.DiagnosticsCategories.Count(o => o.Name.Equals(categoryName, StringComparison.OrdinalIgnoreCase)) > 0)
                {
                    cateIndex = area.DiagnosticsCategories.IndexOf(
                        area.DiagnosticsCategories.First(o => o.Name.Equals(categoryName, StringComparison.OrdinalIgnoreCase)));
                    area.DiagnosticsCategories.RemoveAt(cateIndex);
                }

                // Saves whenever the area exists, even if no category was removed.
                areas.SaveConfiguration();                
            }
        }

    }
}
