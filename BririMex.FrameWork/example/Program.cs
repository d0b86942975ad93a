using System;
using BririMex.FrameWork;
using BririMex.FrameWork.ExceptionManagement;

namespace BririMex.FrameWork.Example
{
    /// <summary>
    /// A product that uses the framework: it registers itself as an App product and checks its
    /// licence. Without a licence the licence manager's nag thread shows the Activate dialog, and
    /// ends the program when the dialog closes and there is still no valid licence.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            GTBaseApplication app = new GTBaseApplication();
            app.ApplicationName = "BririMex Example";
            app.ApplicationVersion = "1.0";
            app.Licensing = LicensingType.PerUser;
            app.App = AppType.App;
            try
            {
                HelperMethods.IsValidModule(app.Serialize(app));
                Console.WriteLine("Licensed.");
            }
            catch (GTException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
