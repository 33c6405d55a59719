/*
 * Code-behind for the importer form, which takes the user through choosing a term store, then a
 * group, then a CSV file. The first load lists the term stores and hides the upload area. Choosing
 * a store fills the group list, and choosing a group reveals the upload area. The upload button
 * checks the file before handing its stream to InsertIntoTaxonomy with the selected store and
 * group names.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Security.Permissions;
using Microsoft.SharePoint.Taxonomy;
using Microsoft.SharePoint.Taxonomy.Generic;

namespace VALDATRO.TaxonomyUploader.TaxonomyImporter
{
    public partial class TaxonomyImporterUserControl : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            File1.Accept = "text/*" ;
            // Filling the list only on the first request stops a postback from rebinding it and
            // resetting the user's selection.
            if (!Page.IsPostBack)
            {
                FillTermSToreBoxes();
                tax.Visible = false;
            }
        }

        private void FillTermSToreBoxes()
        {
            using (SPSite webrootSite = new SPSite(SPContext.Current.Site.Url))
            {
                TaxonomySession session = new TaxonomySession(webrootSite, false);// get taxonomy information

                // The store list is bound before the SPSite is disposed; the Name value field is
                // the key later used to index TermStores.
                dwlTermStore.DataSource = session.TermStores;
                dwlTermStore.DataValueField = "Name";
                dwlTermStore.DataBind();
            }

        }
        
        protected void TermStore_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (dwlTermStore.SelectedItem != null)
            {
                using (SPSite webrootSite = new SPSite(SPContext.Current.Site.Url))
                {
                    TaxonomySession session = new TaxonomySession(webrootSite, false); // get taxonomy information
                    TermStore Store = session.TermStores[dwlTermStore.SelectedValue]; // get a specific term store
                    FillGroups(Store);
                }
            }
        }

        private void FillGroups(TermStore store)
        {
            dwlGroup.DataSource = store.Groups;
            dwlGroup.DataValueField = "Name"; 
            dwlGroup.DataBind(); 
        }

        protected void cmdUpload_Click(object sender, EventArgs e)
        {
            // Rejects a missing name or empty content, then any name that does not end in .csv,
            // ignoring case.
            if(File1.PostedFile.FileName == "" || File1.PostedFile.ContentLength< 1)
            {
                Status.Text = "Enter a valid file";
            }
            else if (!File1.PostedFile.FileName.ToLower().EndsWith(".csv"))
            {
                Status.Text = "Only csv files";
            }
            else
            {
                InsertIntoTaxonomy import = new InsertIntoTaxonomy(dwlTermStore.SelectedValue, dwlGroup.SelectedValue);
                import.StartParseCSVAndImport(File1.PostedFile.InputStream);
            }
        }

        protected void dwlGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (dwlGroup.SelectedItem != null)
            {
                tax.Visible = true;
            }
        }

        }
}
