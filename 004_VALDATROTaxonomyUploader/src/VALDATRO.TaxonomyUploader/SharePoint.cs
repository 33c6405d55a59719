using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Taxonomy;


namespace VALDATRO.TaxonomyUploader
{
    class TaxonomyXmlUploader
    {
        private readonly TaxonomySession _sess;
        private readonly TermStore _store;
        private readonly Group _group;

        /// <summary>
        /// Resolves the term store and group by name through a session opened with its second
        /// argument false; any failure is rethrown as a plain Exception whose message holds the
        /// original exception's full text.
        /// </summary>
        public TaxonomyXmlUploader(SPSite s, string termstore, string group)
        {
            try
            {   _sess   = new TaxonomySession(s,false);
                _store  = _sess.TermStores[termstore];
                _group  = _store.Groups[group];
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the group's term set whose name matches exactly and case-sensitively, creating
        /// an empty one when none matches; a created set stays pending until SaveChanges commits
        /// it.
        /// </summary>
        public TermSet GetTermSet(string name, string tagable)
        {
            TermSet t = null;
            try
            {
                foreach (var set in _group.TermSets)
                {
                    if (string.Equals(set.Name, name))
                    {
                        t = set;
                        break;
                    }
                }
                if (t == null)
                {
                    t = _group.CreateTermSet(name);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
            return t;
        }
        /// <summary>
        /// Looks under set when it is non-null, otherwise under term, which then must not be null;
        /// an existing direct child named name is reused, else one is created with locale 1033,
        /// English (United States).
        /// </summary>
        public Term GetTerm(string name, TermSet set, Term term)
        {
            Term t = null;
            try
            {
                if (set != null)
                {
                    t = GetTerm(set.Terms, name) ?? set.CreateTerm(name, 1033);
                }
                else
                {
                    t = GetTerm(term.Terms, name) ?? term.CreateTerm(name, 1033);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
            return t;

        }

        /// <summary>
        /// Scans only direct children and returns null when no name matches, which lets the public
        /// GetTerm fall through to creating the term.
        /// </summary>
        private Term GetTerm(TermCollection termCollection, string name)
        {
            Term t = null;
            try
            {
                foreach (Term item in termCollection)
                {
                    if (string.Equals(item.Name, name))
                    {
                        t = item;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
            return t;
        }
        /// <summary>
        /// Commits every pending term set and term creation to the term store; without this call,
        /// creations made through this uploader are not persisted.
        /// </summary>
        public void SaveChanges()
        {
            _store.CommitAll();
        }
    }
}
