using System;
using BririMex.FrameWork;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BririMex.Tests
{
    /// <summary>
    /// The Module product the tests register: an App product's nag thread would end the process.
    /// </summary>
    static class TestProduct
    {
        public const string Name = "BririMexTestProduct";
        public const string Version = "1.0";

        public static string ApplicationString()
        {
            GTBaseApplication app = new GTBaseApplication();
            app.ApplicationName = Name;
            app.ApplicationVersion = Version;
            app.Licensing = LicensingType.PerServer;
            app.App = AppType.Module;
            return app.Serialize(app);
        }

        public static void Register()
        {
            HelperMethods.Initialize(ApplicationString());
        }
    }
}
