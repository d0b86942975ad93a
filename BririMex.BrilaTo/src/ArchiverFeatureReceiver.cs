using System;
using Microsoft.SharePoint;

namespace BririMex.BrilaTo
{
    /// <summary>
    /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
    /// </summary>
    public class ArchiverFeatureReceiver : SPFeatureReceiver
    {
        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
        }

        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }

        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
        }

        /// <summary>
        /// Removes the tracking list when the feature is turned off on a web. Archived objects in
        /// S3 are not touched here. Any failure, such as the list not existing, is only logged, so
        /// deactivation still completes.
        /// </summary>
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            try
            {
                SPWeb web = properties.Feature.Parent as SPWeb;

                SPList list = web.Lists[GTAS3Constants.stListName];
                // AllowDeletion must be set to true and saved first, or Delete may be refused for
                // this list.
                list.AllowDeletion = true;
                list.Update();
                list.Delete();

                web.Update();
            }
            catch (Exception e2)
            {
                BrilaToUtils.LogTrace(TraceProvider.TraceSeverity.CriticalEvent, e2.ToString(), "Severe");
            }
        }
    }
}
