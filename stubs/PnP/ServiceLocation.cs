// Stand-in for the patterns & practices service location (Microsoft.Practices.ServiceLocation and
// Microsoft.Practices.SharePoint.Common.ServiceLocation): one locator handing out the config manager and the logger.
using System;
using System.Collections.Generic;
using Microsoft.Practices.SharePoint.Common.Configuration;
using Microsoft.Practices.SharePoint.Common.Logging;

namespace Microsoft.Practices.ServiceLocation
{
    public interface IServiceLocator
    {
        TService GetInstance<TService>();
    }
}

namespace Microsoft.Practices.SharePoint.Common.ServiceLocation
{
    using Microsoft.Practices.ServiceLocation;

    public static class SharePointServiceLocator
    {
        private static readonly IServiceLocator current = new ActivatingServiceLocator();

        public static IServiceLocator GetCurrent()
        {
            return current;
        }
    }

    public class ActivatingServiceLocator : IServiceLocator
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>
        {
            { typeof(IConfigManager), new ConfigManager() },
            { typeof(ILogger), new SharePointLogger() },
        };

        public TService GetInstance<TService>()
        {
            // A type other than IConfigManager or ILogger throws KeyNotFoundException here, where
            // the library throws ActivationException.
            return (TService)this.instances[typeof(TService)];
        }
    }
}
