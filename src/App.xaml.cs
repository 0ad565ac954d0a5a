/*
 * Runs in one of two modes. With the single argument --select-region, it shows a region overlay
 * and prints the chosen rectangle to standard output as four comma-separated invariant numbers,
 * then exits. Otherwise it opens the settings window.
 */
using System;
using System.Windows;
using rootcap.Services;
using rootcap.Views;

namespace rootcap;

public partial class App : Application
{
    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        if (e.Args is ["--select-region"])
        {
            // The overlay closes before the awaited result is written: keep running until then
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            var overlay = new RegionSelectionOverlay();
            overlay.Show();

            // Nothing is printed when the awaited result is not a Rect, such as null.
            if (await overlay.ResultTask is Rect region)
                Console.WriteLine(FormattableString.Invariant($"{region.X},{region.Y},{region.Width},{region.Height}"));

            Shutdown();
            return;
        }

        MainWindow = new SettingsWindow(new SettingsService());
        MainWindow.Show();
    }
}
