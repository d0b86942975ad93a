using System.Collections.Generic;
using Microsoft.SharePoint.Administration;

namespace BririMex.BrilaTo
{
    /// <summary>
    /// A farm service that holds a product's logging categories. Once registered with Update, the
    /// farm's services find it by its name.
    /// </summary>
    public abstract class BaseDiagnosticsManager : SPService
    {
        private readonly List<string> categories = new List<string>();

        protected BaseDiagnosticsManager(string name)
            : base(name, SPFarm.Local)
        {
        }

        public IList<string> Categories
        {
            get { return categories.AsReadOnly(); }
        }

        protected void RegisterCategory(string categoryName)
        {
            categories.Add(categoryName);
        }

        protected abstract BaseDiagnosticsManager GetCurrentOnFarm(SPFarm farm);
    }
}
