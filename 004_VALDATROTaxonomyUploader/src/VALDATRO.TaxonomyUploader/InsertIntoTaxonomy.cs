/*
 * Imports a CSV upload into a SharePoint managed metadata term store. StartParseCSVAndImport
 * splits each line on commas. StartImport folds the rows into a tree of MyTerm objects, with one
 * root per term set and nested children below it. InstertIntoTaxonomy then walks that tree under
 * elevated privileges, finding or creating each term set and term by name and adding any missing
 * language labels. The target store and group are fixed by name at construction, and all changes
 * are saved by a single CommitAll at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALDATRO.TaxonomyUploader.model;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Security.Permissions;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Taxonomy.Generic;
using System.IO;

namespace VALDATRO.TaxonomyUploader
{
    class InsertIntoTaxonomy
    {
        private string _group { get; set; }
        private string _store { get; set; }

        public InsertIntoTaxonomy(string iStore, string iGroup)
        {
            this._group = iGroup;
            this._store = iStore;
        }

        /// <summary>
        /// Builds the MyTerm tree from the split rows. For example, the rows
        /// "Colors,,1043:Rood;1033:Red" and ",,1043:Rood,1043:Donkerrood" give one root named
        /// Colors, whose child Rood carries two labels and has the child Donkerrood. Column 1 is
        /// never read.
        /// </summary>
        private void StartImport(List<String[]> list)
        {
            List<MyTerm> mylist = new List<MyTerm>();
            MyTerm temp = new MyTerm();
            MyTerm item1 = null;
            MyTerm item2 = null;
            for (int i = 0; i < list.Count; i++)
            {
                for (int j = 0; j < list[i].Count(); j++)
                {
                    if (j == 0 && list[i][j] != string.Empty)
                    {
                        // A non-empty column 0 closes the previous term set; on row 0 there is
                        // none yet, so the initial placeholder is not added.
                        if (i != 0)
                        {
                            mylist.Add(temp);
                        }                        
                        temp = new MyTerm();
                        temp.Language.Add(0, list[i][j]);
                        
                    }
                    else if (j > 1 && list[i][j] != string.Empty)
                    {
                        Dictionary<int, string> langStrings = GetLanguages(list[i][j]); 

                        // Column 2 hangs under the current term set root; each later column hangs
                        // under item2, the term resolved at the previously processed column.
                        if (j == 2)
                        {
                            item1 = temp;
                        }
                        else
                        {
                            item1 = item2;
                        }
                        
                        // Every cell needs a 1043 entry or the lookup throws; GetTerm matches on
                        // any label value and returns a new empty MyTerm when nothing matches.
                        item2 = item1.GetTerm(langStrings[1043]);
                        // An empty Language marks a freshly created MyTerm, so only unmatched
                        // terms are attached; a matched one keeps the labels it got first.
                        if (item2.Language.Count == 0)
                        {
                            item2.Language = langStrings;
                            item1.Childeren.Add(item2);
                        }
                    }

                }
            }
            // The loop only adds a set when the next one starts, so the last set is added here.
            mylist.Add(temp);


            InstertIntoTaxonomy(mylist);
        }

        private void InstertIntoTaxonomy(List<MyTerm> termList)
        {
            // Runs with elevated privileges and opens a new SPSite from the current site's URL,
            // which the using block disposes.
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite webrootSite = new SPSite(SPContext.Current.Site.Url))
                {
                    TaxonomySession session = new TaxonomySession(webrootSite, false);

                    TermStore Store = session.TermStores[_store];// get term store
                    Group Group = Store.Groups[_group]; // get group 
                    foreach(var item1 in termList)
                    {
                        var name = item1.Language[0];
                        TermSet set = GetTermSet(name, Group);

                        if (item1.HasChilderen())
                        {
                            AddChildTerm(set, item1.Childeren);
                        }
                    }
                    // Changes are saved in one commit, only after every term set and term has been
                    // written.
                    Store.CommitAll(); // store the terms
                }
            });
        }

        private void AddChildTerm(TermSet set, List<MyTerm> list)
        {
            Term tempterm;
            foreach (var item1 in list)
            {
                tempterm = GetChildTerm(item1.Language[1043], null, set);
                SetTermLanguages(tempterm, item1);
                if (item1.HasChilderen())
                {
                    foreach (var item in item1.Childeren)
                    {
                        AddChildTerm(tempterm, item);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a default label for each language in the MyTerm that the term has no label for yet;
        /// a language that already has a label is skipped and that label is left unchanged.
        /// </summary>
        private void SetTermLanguages(Term term, MyTerm item)
        {
            bool found;
            foreach (int item1 in item.Language.Keys)
            {
                found = false;
                foreach (Label label in term.Labels)
                {
                    if (label.Language == item1)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    term.CreateLabel(item.Language[item1], item1, true);
                }
            }
        }

        private void AddChildTerm(Term term, MyTerm MyTerm)
        {
            Term newTerm = GetChildTerm(MyTerm.Language[1043], term, null);
            SetTermLanguages(newTerm, MyTerm);
            if (MyTerm.HasChilderen())
            {
                foreach (var item in MyTerm.Childeren)
                {
                    AddChildTerm(newTerm , item);
                }
            }
        }

        /// <summary>
        /// Looks for a term with exactly this Name among the term set's terms when set is non-null,
        /// otherwise among term's children, and creates it with language 1043 if absent.
        /// </summary>
        private Term GetChildTerm(string name, Term term, TermSet set)
        {
            Term result = null;
            TermCollection iTerm;
            if (set != null)
            {
                iTerm = set.Terms;
            }
            else
            {
                iTerm = term.Terms;
            }
            if (iTerm.Count != 0)
            {
                foreach (Term tempTerm in iTerm)
                {
                    if (tempTerm.Name == name)
                    {
                        result = tempTerm;
                        break;
                    }
                }
            }
            if (result == null)
            {
                if (set != null)
                {
                    result = set.CreateTerm(name, 1043);
                }
                else
                {
                    result = term.CreateTerm(name, 1043);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the group's term set whose name equals title under an ordinal, case-sensitive
        /// comparison, creating one when none matches.
        /// </summary>
        private TermSet GetTermSet(string title, Group group)
        {
            TermSet resultSet = null;
            // does term set exist
            if (group.TermSets.Count != 0)
            {
                foreach (TermSet temp in group.TermSets)
                {
                    if (string.Equals(temp.Name, title))
                    {
                        resultSet = temp;
                        break;
                    }
                }
                if (resultSet == null)
                {
                    resultSet = group.CreateTermSet(title);
                }
            }
            else
            {
                resultSet = group.CreateTermSet(title);
            }
            return resultSet;
        }

        /// <summary>
        /// Parses a cell such as "1043:Rood;1033:Red" into {1043: Rood, 1033: Red}; a part without
        /// a colon, a non-numeric code or a repeated code throws.
        /// </summary>
        private Dictionary<int, string> GetLanguages(string input)
        {
            Dictionary<int, string> result = new Dictionary<int,string>();
            string[] temp;

            foreach (string iWord in input.Split(';'))
            {
                
                temp = iWord.Split(':');
                result.Add(Convert.ToInt32(temp[0]), temp[1]);
            }

            return result;
        }

        public void StartParseCSVAndImport(Stream inputstream)
        {
            List<String[]> list = new List<string[]>();
            

            using (StreamReader reader = new StreamReader(inputstream))
            {
                
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Plain comma split with no quote handling, so a label containing a comma
                        // shifts the columns.
                        string[] temp = line.Split(',');
                        list.Add(temp);
                    }
                }
                catch (Exception e)
                {
                    // A read error is written to the console and the rows read so far are still
                    // imported.
                    Console.WriteLine(e.ToString());
                }
            }

            StartImport(list);
        }
    
    }
}
