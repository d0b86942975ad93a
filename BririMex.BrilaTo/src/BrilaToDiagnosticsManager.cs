using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace BririMex.BrilaTo
{
    /// <summary>
    /// Registers the logging categories for this product under the "BrilaTo" name. GetLocal
    /// looks up the same name among the farm's services.
    /// </summary>
    public class BrilaToDiagnosticsManager : BaseDiagnosticsManager
    {

        public static BrilaToDiagnosticsManager GetLocal(SPFarm farm)
        {
            return farm.Services.GetValue<BrilaToDiagnosticsManager>("BrilaTo");
        }

        public BrilaToDiagnosticsManager()
            : base("BrilaTo")
        {
            RegisterCategory("Verbose");
            RegisterCategory("Info");
            RegisterCategory("Warning");

            RegisterCategory("BrilaTo");
        }

        protected override BaseDiagnosticsManager GetCurrentOnFarm(SPFarm farm)
        {
            return GetLocal(farm);
        }
    }
}
