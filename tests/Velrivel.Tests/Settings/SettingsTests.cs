/*
 * Drives the main window and settings view models through the app's own service locator, and
 * checks what the user sees and what is kept. Language, theme and update settings are changed
 * through the view models. The results are then checked in the dialogs requested, the
 * application's theme variant and the saved settings. Tests that change the saved language or
 * theme put it back in finally blocks, because later tests read the same shared settings. Update
 * tests run inside WithCloud, which sends HTTP traffic to a test cloud server and resets the
 * update ignore record afterwards.
 */
using System.Net;
using System.Reflection;
using Avalonia;
using Avalonia.Headless.XUnit;
using Avalonia.Styling;
using Besst.Core;
using IngoreInfoModel = Besst.Core.DataAccess.Models.IngoreInfoModel;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.FirmWares;
using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.ViewModels.Implementations;
using Besst.Core.ViewModels.Implementations.Settings;
using Besst.Core.ViewModels.Implementations.Settings.General;
using Besst.Core.ViewModels.Interfaces.Settings;
using Besst.DataAccess.Configuration;
using Splat;
using Velrivel.Desktop;
using Velrivel.Desktop.DependencyInjection;
using Xunit;

namespace Velrivel.Tests.Settings;

public class SettingsTests
{
    /// <summary>
    /// Resolved anew from the locator on each use; the cast reaches members beyond the interface.
    /// </summary>
    static SettingsViewModel Settings => (SettingsViewModel)Locator.Current.GetRequiredService<ISettingsViewModel>();

    /// <summary>The dialogs the view model asks the window to open.</summary>
    static List<string> Dialogs(MainWindowViewModel vm)
    {
        var opened = new List<string>();
        // Dialog requests reach the window through this interaction. The handler records only
        // opening requests and answers each one with an empty string so the waiting view model
        // carries on. The list comes back empty and fills as requests arrive later.
        vm.OpenMainWindowDialog.RegisterHandler(c =>
        {
            if (c.Input.IsOpen) opened.Add(c.Input.DialogName);
            c.SetOutput("");
        });
        return opened;
    }

    static async Task Until(Func<bool> done)
    {
        // Polls every 50 ms for at most 200 rounds, about ten seconds, and returns without failing
        // if the condition never holds; the asserts after each call report that case.
        for (var i = 0; i < 200 && !done(); i++) await Task.Delay(50);
    }

    /// <summary>Starts the window's view model as the program does: the updater sees the program's version.</summary>
    static async Task<List<string>> Start(MainWindowViewModel vm)
    {
        // The handler is registered before activation, so a dialog requested at once during
        // activation is still recorded.
        var opened = Dialogs(vm);
        vm.Activator.Activate();
        await Until(() => opened.Count > 0);
        return opened;
    }

    static async Task WithCloud(Func<CloudServer.Cloud, Task> test)
    {
        var cloud = CloudServer.Cloud.Start(0);
        var host = Assembly.GetEntryAssembly();
        // HttpClient instances that use the default proxy send their requests to the test server's
        // first address, so update checks receive its releases.
        HttpClient.DefaultProxy = new WebProxy(cloud.App.Urls.First());
        // The program's assembly stands as the entry assembly during the test, so the updater sees
        // the program's version; the host's entry assembly is restored afterwards.
        Assembly.SetEntryAssembly(typeof(Program).Assembly);
        try
        {
            await test(cloud);
        }
        finally
        {
            Assembly.SetEntryAssembly(host);
            // Saves a fresh ignore record for the update code, with its other fields at their
            // defaults, so a "later" choice made in one test does not keep the update dialog away
            // in the next.
            await Locator.Current.GetRequiredService<IFirmWareService>().SaveIngoreInfo(new IngoreInfoModel { Code = "SystemUpdateCode" });
            await cloud.App.StopAsync();
        }
    }

    [AvaloniaFact]
    public void Language_tip_shows_for_another_language_only_and_the_saved_one_becomes_current()
    {
        var vm = new MainWindowViewModel();
        var languages = (LanguageSettingsViewModel)Settings.LanguageSettings;
        LanguageModel Language(string code) => languages.Languages.Single(l => l.Code == code);
        Assert.Equal(["en", "zh", "de", "fr", "it", "nl", "cs"], languages.Languages.Select(l => l.Code));

        // The saved language gives no tip; any other language gives a restart tip in that
        // language's own text, such as the German tip while English is saved.
        Assert.Null(vm.Language_SelectionChanged(languages.SelectedLanguage));
        Assert.Equal("(Neustart wirkt)", vm.Language_SelectionChanged(Language("de")).Text);

        languages.SelectedLanguage = Language("de");
        Settings.SaveChanges();
        try
        {
            // After German is saved the roles swap: German gives no tip and English gets the
            // English one.
            Assert.Null(vm.Language_SelectionChanged(Language("de")));
            Assert.Equal("(Take effect after restart)", vm.Language_SelectionChanged(Language("en")).Text);
        }
        finally
        {
            // English is saved again even if an assert fails, because other tests compare English
            // texts.
            languages.SelectedLanguage = Language("en");
            Settings.SaveChanges();
        }
    }

    [AvaloniaFact]
    public void Theme_chosen_is_applied_at_once_and_saved()
    {
        var theme = (ThemeSettingsViewModel)Settings.Theme;
        theme.SelectedTheme = theme.Themes.Single(t => t.Theme == Theme.Dark);
        // Selecting a theme already switches the application's theme variant, before any save.
        Assert.Equal(ThemeVariant.Dark, Application.Current.RequestedThemeVariant);
        Settings.SaveChanges();
        // Saving stores the choice where the theme service reads it.
        Assert.Equal(Theme.Dark, Locator.Current.GetRequiredService<IThemeService>().GetThemeSettings().SelectedTheme);

        // The test ends on a saved Light theme, so later tests start from the light variant.
        theme.SelectedTheme = theme.Themes.Single(t => t.Theme == Theme.Light);
        Settings.SaveChanges();
        Assert.Equal(ThemeVariant.Light, Application.Current.RequestedThemeVariant);
    }

    [AvaloniaFact]
    public void Saved_theme_is_applied_at_the_next_start_unless_incognito()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        // Each call builds a separate resolver, like a fresh program start, that uses either an
        // in-memory database or the temporary file.
        IReadonlyDependencyResolver Start(bool incognito)
        {
            var services = new ModernDependencyResolver();
            services.RegisterConstant(new DatabaseConfiguration { UseInMemoryDatabase = incognito, ConnectionString = file });
            Bootstrapper.Register(services, services);
            return services;
        }
        try
        {
            foreach (var incognito in new[] { true, false })
            {
                var run = Start(incognito).GetRequiredService<IThemeService>();
                run.SaveThemeSettings(new ThemeSettingsModel(Theme.Dark));
                Assert.Equal(Theme.Dark, run.GetThemeSettings().SelectedTheme);

                // Resolving the settings view model from a second fresh start applies the stored
                // theme. The file keeps Dark across starts, while the incognito run's Dark does
                // not reach the second start, so the variant stays Light.
                Start(incognito).GetRequiredService<ISettingsViewModel>();
                Assert.Equal(incognito ? ThemeVariant.Light : ThemeVariant.Dark, Application.Current.RequestedThemeVariant);
            }
        }
        finally
        {
            // Restores Light and deletes the temporary database whatever the outcome.
            Application.Current.RequestedThemeVariant = ThemeVariant.Light;
            File.Delete(file);
        }
    }

    [AvaloniaFact]
    public Task Update_found_opens_the_update_dialog_now_is_refused_and_later_keeps_it_away() => WithCloud(async _ =>
    {
        var vm = new MainWindowViewModel();
        var opened = await Start(vm);
        Assert.Equal(["SystemUpdateDialog"], opened);
        // With no Release set, the server's offer shows as 2.1.0.
        Assert.Contains("Velrivel 2.1.0", vm.UpdateVersion);

        // Now: the package downloads with progress, and its signature does not match the maker's key.
        await vm.ChangeSetting();
        // Waits for a third dialog: the progress dialog and then the error dialog follow the
        // update dialog.
        await Until(() => opened.Count > 2);
        Assert.Equal(["SystemUpdateDialog", "InUpdateProgress", "ErrorDialog"], opened);
        Assert.Equal(100, vm.UpdateProcessValue);
        Assert.Equal("The downloaded update is corrupt: Velrivel 2.1.0", vm.DialogText);

        // Later, not to be reminded: the next start goes straight on to the offline dialog.
        vm.SystemUpdateIgnoreChecked = true;
        // Choosing "later" with the ignore box ticked keeps the update dialog away, so a new view
        // model's start opens only the offline dialog.
        await vm.ToUpgradeTheFirmware();
        Assert.Equal(["OffLineDialog"], await Start(new MainWindowViewModel()));
    });

    [AvaloniaFact]
    public Task Update_not_found_goes_on_to_the_offline_dialog_and_the_settings_check_fails() => WithCloud(async cloud =>
    {
        // The server offers the program's own version, so no newer release exists.
        cloud.Release = BesstInfo.Version;
        var vm = new MainWindowViewModel();
        var opened = await Start(vm);
        Assert.Equal(["OffLineDialog"], opened);
        Assert.False(vm.NeedUpdate);

        // The settings page's check runs the check again: with nothing newer it fails, a newer release is offered.
        await vm.GetUpgradeInfoAsync();
        // opened[^1] is the most recently opened dialog.
        Assert.Equal(("ErrorDialog", "Fail"), (opened[^1], vm.DialogText));
        // With a newer release, the same check now opens the update dialog.
        cloud.Release = "2.2.0";
        await vm.GetUpgradeInfoAsync();
        Assert.Equal("SystemUpdateDialog", opened[^1]);
    });
}
