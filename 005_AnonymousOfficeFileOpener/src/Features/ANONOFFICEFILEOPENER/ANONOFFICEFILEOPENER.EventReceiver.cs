/*
 * Adds the HTTP module to the web application's web.config when the feature is activated, and
 * removes it when the feature is deactivated. Both receivers change the web application's
 * WebConfigModifications collection, apply the change through ApplyWebConfigModifications, and
 * then save the web application with Update. The Modifications property builds new entries each
 * time it is read.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace Ixdezo.Shared.AnonymousOfficeFileOpener.Features.ANONOFFICEFILEOPENER
{
    /// <summary>
    /// This class handles events raised during feature activation and deactivation.
    /// </summary>
    /// <remarks>
    /// The GUID attached to this class may be used during packaging and should not be modified.
    /// </remarks>
    [Guid("48cd4719-40e0-48f0-b77f-af592f18bfe3")]
    public class ANONOFFICEFILEOPENEREventReceiver : SPFeatureReceiver
    {
        /// <summary>
        /// Each entry is an EnsureChildNode: Value is the element written under Path, and Name is
        /// the XPath used to find that element.
        /// </summary>
        private SPWebConfigModification[] Modifications
        {
            get
            {
                return new []
                {
                    new SPWebConfigModification()
                    {
                        Owner =  "ANONOFFICEFILEOPENER",
                        Path = "configuration/system.webServer/modules",
                        Name = "add[@name='AnonymousOfficeFileOpenerModule']",
                        Sequence = 0,
                        Type = SPWebConfigModification.SPWebConfigModificationType.EnsureChildNode,
                        Value = "<add name=\"AnonymousOfficeFileOpenerModule\" type=\"Ixdezo.Shared.AnonymousOfficeFileOpener.Modules.AnonymousOfficeFileOpenerModule, Ixdezo.Shared.AnonymousOfficeFileOpener, Version=1.0.0.0, Culture=neutral, PublicKeyToken=f16c625796e052d1\" />"
                    }
                };
            }
        }

        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            // The cast assumes the feature is scoped to a web application; any other parent makes
            // it throw InvalidCastException.
            var parent = (SPWebApplication)properties.Feature.Parent;

            foreach (var modification in Modifications)
            {
                parent.WebConfigModifications.Add(modification);
            }

            parent.WebService.ApplyWebConfigModifications();

            parent.Update();
        }

        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            var parent = (SPWebApplication)properties.Feature.Parent;
            
            // Entries are removed in the reverse order of their addition; with the single entry
            // defined here, the order has no effect.
            foreach (var modification in Modifications.Reverse())
            {
                parent.WebConfigModifications.Remove(modification);
            }

            parent.WebService.ApplyWebConfigModifications();

            parent.Update();
        }
    }
}
