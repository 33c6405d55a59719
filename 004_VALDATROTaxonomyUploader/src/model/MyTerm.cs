/*
 * In-memory tree node for the import: Language maps a language code to a label, and Childeren
 * holds nested terms. GetTerm returns the first child with any label equal to title, or else a new
 * detached empty MyTerm, which callers recognise by its empty Language.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALDATRO.TaxonomyUploader.model
{
    class MyTerm
    {
        public Dictionary<int, string> Language { get; set; }
        public List<MyTerm> Childeren { get; set; }

        public MyTerm()
        {
            Language = new Dictionary<int, string>();
            Childeren = new List<MyTerm>();
        }

        public MyTerm GetTerm(string title)
        {
            MyTerm result = new MyTerm();
            if (HasChilderen())
            {
                foreach (MyTerm item in Childeren)
                {
                    if (item.Language.Values.Contains(title))
                    {
                        result = item;
                        break;
                    }
                }
            }
            return result;
        }

        public bool HasChilderen()
        {
            return !(Childeren.Count == 0);
        }
    }
}
