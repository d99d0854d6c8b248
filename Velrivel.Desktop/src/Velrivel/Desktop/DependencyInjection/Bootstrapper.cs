/*
 * Fills Splat's resolver with the program's services and view models. Most are lazy singletons:
 * each factory runs on the first resolve and its instance is reused afterwards. Dependencies are
 * looked up inside the factories at that moment. So a registration only has to exist before the
 * first resolve, not above the line that uses it. ResourceProvider and the languages configuration
 * are created while Register runs. Every view model that asks for the same service therefore
 * shares one instance, such as the firmware service.
 */
using Besst.Avalonia.Interfaces;
using Besst.Core.Converters;
using Besst.Core.DataAccess.LiteDb;
using Besst.Core.Drivers;
using Besst.Core.Services;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.DeviceTool;
using Besst.Core.Services.Abstractions.FirmWares;
using Besst.Core.Services.Abstractions.ParameterSettings;
using Besst.Core.Services.Abstractions.SystemDiagnosis;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using Besst.Core.Services.CanResponse;
using Besst.Core.Services.DeviceTool;
using Besst.Core.Services.FirmWares;
using Besst.Core.Services.ParameterSettings;
using Besst.Core.Services.SystemDiagnosis;
using Besst.Core.ViewModels.Factories;
using Besst.Core.ViewModels.Factories.Interfaces;
using Besst.Core.ViewModels.Implementations;
using Besst.Core.ViewModels.Implementations.MainWindow.FirmWareUpdates;
using Besst.Core.ViewModels.Implementations.MainWindow.ParameterSettings;
using Besst.Core.ViewModels.Implementations.MainWindow.SpecialFunctions;
using Besst.Core.ViewModels.Implementations.MainWindow.SystemDiagnosis;
using Besst.Core.ViewModels.Implementations.Settings;
using Besst.Core.ViewModels.Implementations.Settings.General;
using Besst.Core.ViewModels.Interfaces;
using Besst.Core.ViewModels.Interfaces.MainWindow.FirmWareUpdates;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using Besst.Core.ViewModels.Interfaces.MainWindow.SpecialFunctions;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using Besst.Core.ViewModels.Interfaces.Settings;
using Besst.Core.ViewModels.Services.Interfaces;
using Besst.DataAccess.Configuration;
using Besst.DataAccess.UnitOfWork;
using Besst.Desktop.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Splat;
using Velrivel.Services.Implementations;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Velrivel.Desktop.DependencyInjection
{
    public static class Bootstrapper
    {
        /// <summary>
        /// Registers the services and view models as singletons, each created on first use.
        /// </summary>
        public static void Register(IMutableDependencyResolver services, IReadonlyDependencyResolver resolver)
        {
            // GetRequiredService throws when the type has no registration, so an unregistered
            // dependency fails at first resolve rather than yielding null.
            T Get<T>() => resolver.GetRequiredService<T>();

            // The logger factory is created inside the lambda, so it is built once, on first
            // resolve. It writes to the console under the category "Velrivel".
            services.RegisterLazySingleton<ILogger>(() => LoggerFactory.Create(builder => builder.AddConsole()).CreateLogger("Velrivel"));
            services.RegisterLazySingleton<IUnitOfWorkFactory>(() => new LiteDbUnitOfWorkFactory(Get<DatabaseConfiguration>()));
            // One instance is registered under both IResourceProvider and IResource, so both
            // resolve to the same object.
            var resourceProvider = new ResourceProvider();
            services.RegisterConstant<IResourceProvider>(resourceProvider);
            services.RegisterConstant<IResource>(resourceProvider);
            services.RegisterLazySingleton<IMainWindowProvider>(() => new MainWindowProvider());
            services.RegisterLazySingleton<IApplicationCloser>(() => new ApplicationCloser());
            // Read at registration time from appsettings.json in the application's base directory.
            // A missing file, bad JSON or an absent "Languages" section makes Register throw. The
            // value is registered under its own type, LanguagesConfiguration, which is the type
            // the language manager factory resolves.
            services.RegisterConstant(JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")))
                ["Languages"].ToObject<LanguagesConfiguration>());
            services.RegisterLazySingleton<ILanguageManager>(() => new LanguageManager(Get<LanguagesConfiguration>()));
            // Localization and theme services share the single unit-of-work factory, and so does
            // every service below that takes one.
            services.RegisterLazySingleton<ILocalizationService>(() => new LocalizationService(Get<IUnitOfWorkFactory>()));
            services.RegisterLazySingleton<IThemeService>(() => new ThemeService(Get<IUnitOfWorkFactory>()));
            services.RegisterLazySingleton<IThemeViewModelFactory>(() => new ThemeViewModelFactory());

            services.RegisterLazySingleton<IDriverFactory>(() => new DriverFactory(Get<ILogger>()));
            services.RegisterLazySingleton<ILoginService>(() => new LoginService(Get<ILogger>(), Get<IUnitOfWorkFactory>()));
            services.RegisterLazySingleton<ICanReadService>(() => new CanReadService(Get<ILogger>()));
            services.RegisterLazySingleton<ICanWriteService>(() => new CanWriteService());
            services.RegisterLazySingleton<INotityService>(() => new NotityService());
            services.RegisterLazySingleton<IDeviceToolService>(() => new DeviceToolService());
            // Firmware, parameter-setting and system-diagnosis services all receive the same
            // driver factory, logger and unit-of-work factory instances.
            services.RegisterLazySingleton<IFirmWareService>(() => new FirmWareService(
                Get<IDriverFactory>(), Get<ICanReadService>(), Get<ILoginService>(), Get<ILogger>(), Get<IUnitOfWorkFactory>()));
            services.RegisterLazySingleton<IParameterSettingService>(() => new ParameterSettingService(
                Get<IDriverFactory>(), Get<ICanReadService>(), Get<ILoginService>(), Get<ILogger>(), Get<IUnitOfWorkFactory>()));
            services.RegisterLazySingleton<ISystemDiagnosisService>(() => new SystemDiagnosisService(
                Get<IDriverFactory>(), Get<ILoginService>(), Get<ILogger>(), Get<IUnitOfWorkFactory>()));

            services.RegisterLazySingleton<IParameterSettingViewModel>(() => new ParameterSettingViewModel(
                Get<ILogger>(), Get<ICanReadService>(), Get<ICanWriteService>(), Get<IParameterSettingService>(), Get<ILoginService>(),
                Get<INotityService>(), Get<IFirmWareService>(), Get<IMainWindowProvider>(), Get<IResource>()));
            // The last two arguments use GetService, which returns null instead of throwing when a
            // type is unregistered. Both types are registered above.
            services.RegisterLazySingleton<ISystemDiagnosisViewModel>(() => new SystemDiagnosisViewModel(
                Get<ILogger>(), Get<ILoginService>(), Get<INotityService>(), Get<IDeviceToolService>(), Get<ICanReadService>(),
                Get<ISystemDiagnosisService>(), Get<IMainWindowProvider>(), Get<IFirmWareService>(),
                resolver.GetService<ILocalizationService>(), resolver.GetService<ILanguageManager>()));
            services.RegisterLazySingleton<ISpecialFunctionsViewModel>(() => new SpecialFunctionsViewModel(
                Get<ILogger>(), Get<ILoginService>(), Get<ICanWriteService>(), Get<ICanReadService>(), Get<INotityService>()));
            // The language and theme pages are created here with new and are not registered. They
            // exist only inside the single SettingsViewModel, which is what resolves for
            // ISettingsViewModel.
            services.RegisterLazySingleton<ISettingsViewModel>(() => new SettingsViewModel(
                new LanguageSettingsViewModel(Get<ILanguageManager>(), Get<ILocalizationService>()),
                new ThemeSettingsViewModel(Get<IThemeService>(), Get<IThemeViewModelFactory>())));
            // Receives the same firmware service instance as the parameter-setting and
            // system-diagnosis view models.
            services.RegisterLazySingleton<IFirmWareUpdateViewModel>(() => new FirmWareUpdateViewModel(
                Get<IFirmWareService>(), Get<IDeviceToolService>(), Get<ILoginService>(), Get<IMainWindowProvider>()));
            // Created with no dependencies, unlike the other view models.
            services.RegisterLazySingleton<IMainWindowViewModel>(() => new MainWindowViewModel());
        }
    }
}
