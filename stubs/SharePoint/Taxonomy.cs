// Stand-in for SharePoint 2010's Managed Metadata API (Microsoft.SharePoint.Taxonomy), kept in the state file:
// <termstore name id><group name id><termset name id><term name id><label lcid default>text</label><term .../>
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Taxonomy.Generic;

namespace Microsoft.SharePoint.Taxonomy.Generic
{
    public class TaxonomyItemCollection<T> : ReadOnlyCollection<T> where T : TaxonomyItem
    {
        internal TaxonomyItemCollection(IEnumerable<XElement> elements, Func<XElement, T> create)
            : base(elements.Select(create).ToList())
        {
        }

        public T this[string name]
        {
            get { return this.FirstOrDefault(i => i.Name == name); }
        }
    }
}

namespace Microsoft.SharePoint.Taxonomy
{
    public class TaxonomySession
    {
        private readonly XDocument state = SPState.Load();

        /// <summary>
        /// The site and updateCache arguments are ignored: each session reads every term store from
        /// the state file once, at construction. SharePoint uses the term stores connected to the
        /// site, so changes committed by other sessions go unseen here until a new session is made.
        /// </summary>
        public TaxonomySession(SPSite site, bool updateCache)
        {
        }

        public TermStoreCollection TermStores
        {
            get { return new TermStoreCollection(this.state.Root.Elements("termstore")); }
        }

        public Term GetTerm(Guid termId)
        {
            XElement term = this.state.Descendants("term").FirstOrDefault(t => (Guid)t.Attribute("id") == termId);
            return term == null ? null : new Term(term);
        }
    }

    public abstract class TaxonomyItem
    {
        internal readonly XElement Element;

        internal TaxonomyItem(XElement element)
        {
            this.Element = element;
        }

        public string Name
        {
            get { return (string)this.Element.Attribute("name"); }
        }

        public Guid Id
        {
            get { return (Guid)this.Element.Attribute("id"); }
        }

        internal XElement CreateChild(string kind, string name)
        {
            XElement child = new XElement(kind, new XAttribute("name", name), new XAttribute("id", Guid.NewGuid()));
            this.Element.Add(child);
            return child;
        }
    }

    public class TermStore : TaxonomyItem
    {
        internal TermStore(XElement element) : base(element)
        {
        }

        public GroupCollection Groups
        {
            get { return new GroupCollection(this.Element.Elements("group")); }
        }

        public void CommitAll()
        {
            SPState.Save(this.Element, "id");
        }
    }

    public class Group : TaxonomyItem
    {
        internal Group(XElement element) : base(element)
        {
        }

        public TermSetCollection TermSets
        {
            get { return new TermSetCollection(this.Element.Elements("termset")); }
        }

        public TermSet CreateTermSet(string name)
        {
            return new TermSet(this.CreateChild("termset", name));
        }
    }

    public abstract class TermSetItem : TaxonomyItem
    {
        internal TermSetItem(XElement element) : base(element)
        {
        }

        public TermCollection Terms
        {
            get { return new TermCollection(this.Element.Elements("term")); }
        }

        public Term CreateTerm(string name, int lcid)
        {
            // No check for a sibling term with the same name is made here; SharePoint rejects a
            // duplicate name at the same level.
            Term term = new Term(this.CreateChild("term", name));
            term.CreateLabel(name, lcid, true);
            return term;
        }
    }

    public class TermSet : TermSetItem
    {
        internal TermSet(XElement element) : base(element)
        {
        }
    }

    public class Term : TermSetItem
    {
        internal Term(XElement element) : base(element)
        {
        }

        public LabelCollection Labels
        {
            get { return new LabelCollection(this.Element.Elements("label").Select(l => new Label(l)).ToList()); }
        }

        public Label CreateLabel(string labelName, int lcid, bool isDefault)
        {
            if (isDefault)
            {
                foreach (Label label in this.Labels.Where(l => l.Language == lcid))
                {
                    label.Element.SetAttributeValue("default", false);
                }
            }
            XElement element = new XElement("label", new XAttribute("lcid", lcid), new XAttribute("default", isDefault), labelName);
            this.Element.Add(element);
            return new Label(element);
        }

        public string GetDefaultLabel(int lcid)
        {
            return this.Labels.Where(l => l.Language == lcid && l.IsDefaultForLanguage).Select(l => l.Value).FirstOrDefault() ?? string.Empty;
        }
    }

    public class Label
    {
        internal readonly XElement Element;

        internal Label(XElement element)
        {
            this.Element = element;
        }

        public int Language
        {
            get { return (int)this.Element.Attribute("lcid"); }
        }

        public bool IsDefaultForLanguage
        {
            get { return (bool)this.Element.Attribute("default"); }
        }

        public string Value
        {
            get { return this.Element.Value; }
        }
    }

    public class TermStoreCollection : TaxonomyItemCollection<TermStore>
    {
        internal TermStoreCollection(IEnumerable<XElement> elements) : base(elements, e => new TermStore(e))
        {
        }
    }

    public class GroupCollection : TaxonomyItemCollection<Group>
    {
        internal GroupCollection(IEnumerable<XElement> elements) : base(elements, e => new Group(e))
        {
        }
    }

    public class TermSetCollection : TaxonomyItemCollection<TermSet>
    {
        internal TermSetCollection(IEnumerable<XElement> elements) : base(elements, e => new TermSet(e))
        {
        }
    }

    public class TermCollection : TaxonomyItemCollection<Term>
    {
        internal TermCollection(IEnumerable<XElement> elements) : base(elements, e => new Term(e))
        {
        }
    }

    public class LabelCollection : ReadOnlyCollection<Label>
    {
        internal LabelCollection(IList<Label> labels) : base(labels)
        {
        }
    }
}
