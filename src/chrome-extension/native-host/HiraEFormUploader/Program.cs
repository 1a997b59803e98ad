/*
 * Loads the saved settings and shows them in a modal settings dialog.
 */
namespace HiraEFormUploader;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        using var form = new SettingsForm(AppConfig.Load());
        form.ShowDialog();
    }
}
