// Stand-in for the patterns & practices configuration manager (Microsoft.Practices.SharePoint.Common.Configuration):
// settings are kept in the property bag of the web chosen with SetWeb.
using Microsoft.SharePoint;

namespace Microsoft.Practices.SharePoint.Common.Configuration
{
    public interface IConfigManager
    {
        void SetWeb(SPWeb web);
    }

    public class ConfigManager : IConfigManager
    {
        private SPWeb web;

        public void SetWeb(SPWeb web)
        {
            this.web = web;
        }

        internal string this[string key]
        {
            get
            {
                return this.web.AllProperties[key] as string;
            }
            set
            {
                this.web.AllProperties[key] = value;
                this.web.Update();
            }
        }
    }
}
