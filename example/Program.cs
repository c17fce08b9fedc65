using System;
using IN_Screenshot2010Addin;

// Does the host's part: loads the add-in into the stand-in host, runs the host's main frame,
// and unloads the add-in when the main frame closes.
static class Program
{
    [STAThread]
    static void Main()
    {
        Inventor.Application host = new Inventor.Application();
        StandardAddInServer addIn = new StandardAddInServer();
        addIn.Activate(new Inventor.ApplicationAddInSite(host), true);
        System.Windows.Forms.Application.Run(host.MainFrame);
        try
        {
            addIn.Deactivate();
        }
        catch (ArgumentException e)
        {
            // Under Mono the stand-in host is no COM object, so releasing it is refused.
            Console.Error.WriteLine("The add-in failed to unload: " + e.Message);
        }
    }
}
