/*
 * Renders a web part with two buttons that write the same message, event ID and category through
 * the SharePoint logger, one to the operations log and one as a developer trace. Each click
 * resolves the logger from the service locator anew, so the handlers share no state.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.SharePoint.Common.Logging;
using Microsoft.Practices.SharePoint.Common.ServiceLocation;

namespace VALDATRO.Logging.SandboxedTestWebpart
{
    [ToolboxItemAttribute(false)]
    public class SandboxedTestWebpart : WebPart
    {
        /// <summary>
        /// The buttons and their Click handlers are rebuilt on every request, including postbacks,
        /// so the page can route a click back to its handler.
        /// </summary>
        protected override void CreateChildControls()
        {
            var btnLogToOperations = new System.Web.UI.WebControls.Button();
            btnLogToOperations.Text = "LogToOperations";
            btnLogToOperations.Click += new EventHandler(btnLogToOperations_Click);
            this.Controls.Add(btnLogToOperations);

            var btnTraceToDeveloper = new System.Web.UI.WebControls.Button();
            btnTraceToDeveloper.Text = "TraceToDeveloper";
            btnTraceToDeveloper.Click += new EventHandler(btnTraceToDeveloper_Click);
            this.Controls.Add(btnTraceToDeveloper);
        }

        void btnTraceToDeveloper_Click(object sender, System.EventArgs e)
        {
            IServiceLocator sharepointLocator = SharePointServiceLocator.GetCurrent();
            ILogger logger = sharepointLocator.GetInstance<ILogger>();
            // Trace calls take no severity, unlike the operations call below.
            logger.TraceToDeveloper("dit is een test", 2159, "VALDATRO/Webpart");
        }

        void btnLogToOperations_Click(object sender, System.EventArgs e)
        {
            IServiceLocator sharepointLocator = SharePointServiceLocator.GetCurrent();
            ILogger logger = sharepointLocator.GetInstance<ILogger>();
            // This entry is logged with the ErrorServiceCorrupted severity.
            logger.LogToOperations("dit is een test", 2159, SandboxEventSeverity.ErrorServiceCorrupted, "VALDATRO/Webpart");
        }
    }
}
