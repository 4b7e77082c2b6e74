/*
 * Enables visual styles and GDI text rendering; call before any form exists.
 */
namespace DataCollectServer;

static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
