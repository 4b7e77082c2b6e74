namespace DataCollectServer;

/// <summary>
/// STAThread is required for Windows Forms, whose dialogs, clipboard and drag and drop rely on a
/// single-threaded apartment.
/// </summary>
static class Program
{
    /// <summary>
    ///  The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
        // To customize application configuration such as set high DPI settings or default font,
        // see https://aka.ms/applicationconfiguration.
        ApplicationConfiguration.Initialize();
        // Blocks until the main form closes; the server runs for as long as the form is open.
        Application.Run(new frmMain());
    }
}
