/*
 * Holds the shared state of the main window view model: services resolved from Splat's Locator as
 * the object is built, the NetSparkle updater and its appcast items, the dialog interactions,
 * English default texts for login and registration messages, generated bindable properties and the
 * commands. The update, login and dialog routines read and write these members; for example, the
 * update flow fills NeedUpdate and the UpdateProcess properties. Dialogs go through
 * _openMainWindowDialog, whose handler receives an open flag and a dialog name and answers with a
 * string.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Avalonia.Threading;
using Besst.Avalonia.Interfaces;
using Besst.Core.Converters;
using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.FirmWares;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.FirmWare;
using Besst.Core.Services.Abstractions.SystemDiagnosis;
using Besst.Core.ViewModels.Interfaces.MainWindow.FirmWareUpdates;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using Besst.Core.ViewModels.Interfaces.MainWindow.SpecialFunctions;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using Besst.Core.ViewModels.Interfaces.Settings;
using Besst.Events;
using NetSparkleUpdater;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Splat;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Besst.Core.ViewModels.Implementations;

/// <summary>
/// The services, state and commands the other partial files of MainWindowViewModel use.
/// </summary>
public partial class MainWindowViewModel
{
    /// <summary>
    /// _appSession and _firmWareService have no initializer and stay null until assigned. Every
    /// other service here is fetched from Locator while the object is built, and is null when Splat
    /// has no registration for it.
    /// </summary>
    private ILoginService _appSession;
    private IFirmWareService _firmWareService;
    private ISystemDiagnosisService _systemDiagnosisService = Locator.Current.GetService<ISystemDiagnosisService>();
    private ILogger _logger = Locator.Current.GetService<ILogger>();
    private IResource _resource = Locator.Current.GetService<IResource>();
    private ILanguageManager _languageManager = Locator.Current.GetService<ILanguageManager>();
    private ILocalizationService _localizationService = Locator.Current.GetService<ILocalizationService>();
    private IApplicationCloser _applicationCloser = Locator.Current.GetService<IApplicationCloser>();
    private ISettingsViewModel settingsViewModel = Locator.Current.GetService<ISettingsViewModel>();
    /// <summary>
    /// Created by CreateSparkleUpdater; CheckAppUpdate sets its appcast URL, so the updater must
    /// exist before a check runs.
    /// </summary>
    private SparkleUpdater _sparkle;
    /// <summary>
    /// Holds the first item of the latest update check and supplies the publication date in the
    /// progress text; updateCastItem holds the item whose download started or finished.
    /// </summary>
    private AppCastItem lastAppCastItem;
    private AppCastItem updateCastItem;
    private UpgradeBesstBaseInfo upgradeVelrivelBaseInfo;
    private DispatcherTimer _syncTimer;
    /// <summary>
    /// A handler registered on this interaction gets the open or close flag and the dialog name,
    /// and its string reply is returned to the awaiting caller.
    /// </summary>
    private readonly Interaction<(bool IsOpen, string DialogName), string> _openMainWindowDialog = new();
    /// <summary>
    /// Asks a question given as text and awaits the DialogResult the handler returns.
    /// </summary>
    private readonly Interaction<string, DialogResult> _confirm = new();
    private readonly Subject<Unit> _cancel = new();
    private Action<string> InviteCodeSelect;

    /// <summary>
    /// English default texts for validation and result messages. They are writable fields rather
    /// than constants, so they can be replaced, for example with translated strings.
    /// </summary>
    private string _textPleaseEnterUserName = "Please enter the user name";
    private string _textPleaseEnterPassword = "Please enter the password";
    private string _textPleaseAgree = "Please read and agree to the precautions";
    private string _textInviteEmpty = "Please enter the invitation code";
    private string _textInviteValidation = "The invitation code is invalid";
    private string _textInviteUsedValidation = "The invitation code has been used";
    private string _textNameValidation = "Please enter the name";
    private string _textCountryValidation = "Please choose the country";
    private string _textAddressValidation = "Please enter the address";
    private string _textPostcodeValidation = "Please enter the postcode";
    private string _textEmailValidation = "Please enter the e-mail";
    private string _textIncorrectEmail = "The e-mail address is incorrect";
    private string _textApplicationSubmitted = "The application has been submitted";
    private string _textApplicationSubmittedWait = "The application has been submitted, please wait for the review";
    private string _textEmailRegistered = "The e-mail has been registered";
    private string _textRegistrationFailed = "Registration failed";
    private string _textPleaseEnterEmail = "Please enter the e-mail";
    private string _textEmailSentSuccessfully = "The e-mail has been sent";
    private string _textEmailSentFailed = "Failed to send the e-mail";
    private string _textPleaseEnterVerificationCode = "Please enter the verification code";
    private string _textPleaseEnterConfirmPassword = "Please confirm the password";
    private string _textPasswordNotMatch = "The passwords do not match";
    private string _textPasswordRule = "The password must be 8 to 16 letters or digits";
    private string _textPasswordResetSuccessfully = "The password has been reset";
    private string _textPasswordResetFailed = "Failed to reset the password";
    private string _textApplicationSuccessful = "Application successful";
    private string _textApplicationFailed = "Application failed";

    /// <summary>
    /// Supplies the activation that ReactiveUI WhenActivated blocks run under.
    /// </summary>
    public ViewModelActivator Activator { get; } = new();

    public Interaction<(bool IsOpen, string DialogName), string> OpenMainWindowDialog => _openMainWindowDialog;
    public Interaction<string, DialogResult> Confirm => _confirm;
    public ISettingsViewModel Settings => settingsViewModel;

    /// <summary>
    /// Child view models are resolved once, as the object is built, and have no setter, so they are
    /// never swapped afterwards.
    /// </summary>
    public IFirmWareUpdateViewModel FirmWareUpdate { get; } = Locator.Current.GetService<IFirmWareUpdateViewModel>();
    public IParameterSettingViewModel ParameterSetting { get; } = Locator.Current.GetService<IParameterSettingViewModel>();
    public ISpecialFunctionsViewModel SpecialFunctions { get; } = Locator.Current.GetService<ISpecialFunctionsViewModel>();
    public ISystemDiagnosisViewModel SystemDiagnosis { get; } = Locator.Current.GetService<ISystemDiagnosisViewModel>();

    /// <summary>
    /// The [Reactive] generator emits change-notifying implementations for these partial
    /// properties, so bindings update whenever one is set.
    /// </summary>
    [Reactive] public partial UserModel DBUserModel { get; set; }
    [Reactive] public partial string UserName { get; set; }
    [Reactive] public partial string Password { get; set; }
    [Reactive] public partial bool IsAgree { get; set; }
    [Reactive] public partial bool IsRemember { get; set; }
    [Reactive] public partial string PrecautionsValidation { get; set; }
    [Reactive] public partial bool HasLoginValidation { get; set; }
    [Reactive] public partial string LoginValidation { get; set; }
    [Reactive] public partial LoginState LoginState { get; set; }
    /// <summary>
    /// Unlike its neighbours, Role is a plain auto-property and raises no change notification when
    /// set.
    /// </summary>
    public int Role { get; set; }
    [Reactive] public partial bool IsFirstLogin { get; set; }
    [Reactive] public partial bool IsFirstSetting { get; set; }
    [Reactive] public partial bool IsPreUserLogin { get; set; }
    [Reactive] public partial bool IsPreUserLoginForCustomerParam { get; set; }
    [Reactive] public partial bool IsShowPartsNotConsistent { get; set; }
    [Reactive] public partial bool IsSettingCheckUpdate { get; set; }
    /// <summary>
    /// Set to true by CheckAppUpdate and by the UpdateDetected event, and cleared at the start of
    /// each check.
    /// </summary>
    [Reactive] public partial bool NeedUpdate { get; set; }
    [Reactive] public partial string UpdateVersion { get; set; }
    [Reactive] public partial string UpdateInfo { get; set; }
    /// <summary>
    /// UpdateProcessText, UpdateProcessVersion, UpdateProcessIndeterminate and UpdateProcessValue
    /// feed the download progress dialog; the value is a percentage from 0 to 100.
    /// </summary>
    [Reactive] public partial string UpdateProcessText { get; set; }
    [Reactive] public partial string UpdateProcessVersion { get; set; }
    [Reactive] public partial bool UpdateProcessIndeterminate { get; set; }
    [Reactive] public partial int UpdateProcessValue { get; set; }
    [Reactive] public partial bool IsUpdateDownloadFinished { get; set; }
    [Reactive] public partial bool IsDownLoadUpdate { get; set; }
    [Reactive] public partial bool SystemUpdateIgnoreChecked { get; set; }
    [Reactive] public partial bool PartsNotConsistentIgnoreChecked { get; set; }
    [Reactive] public partial string PartsNotConsistentName { get; set; }
    [Reactive] public partial string DialogText { get; set; }
    [Reactive] public partial string Model { get; set; }
    [Reactive] public partial List<string> DataList { get; set; }
    [Reactive] public partial double AutoCloseTime { get; set; }

    /// <summary>
    /// The commands are get-only properties, so they can only be assigned in a constructor.
    /// </summary>
    public ReactiveCommand<string, bool> LoginCommand { get; }
    public ReactiveCommand<Unit, Unit> LogoutCommand { get; }
    public ReactiveCommand<string, Unit> FirstUserLoginCommand { get; }
    public ReactiveCommand<Unit, Unit> ShowOffLineDialogCommand { get; }
    public ReactiveCommand<Unit, Unit> ShowSystemUpdateCommand { get; }
    public ReactiveCommand<Unit, Unit> ShowPartsNotConsistentCommand { get; }
    public ReactiveCommand<Unit, Unit> WindoClosedCommand { get; }
    public ReactiveCommand<Unit, Unit> CancelUpdateCommand { get; }
    public ReactiveCommand<Unit, Unit> AutoCloseDialogCommand { get; }
    public ReactiveCommand<Unit, Unit> BackItemCommand { get; }
    public ReactiveCommand<Unit, Unit> SpecialFunctionsCancelCommand { get; }
    public ReactiveCommand<Unit, Unit> ShowPrecautionsDialogCommand { get; }
    public ReactiveCommand<Unit, Unit> ShowRegisterDialogCommand { get; }
    public ReactiveCommand<Unit, Unit> ShowOnLineDialogCommand { get; }
    public ReactiveCommand<Unit, Unit> RegisterCommand { get; }
    public ReactiveCommand<Unit, Unit> SendCodeCommand { get; }

    /// <summary>
    /// Public entry points that forward to the login, exit, update and parts-check routines and
    /// hand their Task back to the caller.
    /// </summary>
    public Task UserLoginAsync() => LoginOrLogoutAsync();
    public Task ExitSystemAsync() => ShowExitSystemDialog();
    public Task SystemUpdateAsync() => ShowSystemUpdateAsync();
    public Task PartsNotConsistentAsync() => ShowPartsNotConsistentAsync();

    /// <summary>
    /// The dialog handler of this window and of the child view models.
    /// </summary>
    private Task OnOpenDialog(object sender, BesstEventArgs<MainDialogModel> e) => OpenMainDialogAsync(e);

    /// <summary>
    /// Closing asks the interaction handler with the open flag false and no dialog name; the sender
    /// and event arguments are ignored.
    /// </summary>
    private async Task OnCloseDialog(object sender, BesstEventArgs<MainDialogModel> e) =>
        await _openMainWindowDialog.Handle((false, ""));

    /// <summary>
    /// Reads the stored user, so the login dialog shows the remembered name.
    /// </summary>
    private async Task GetUserLoginInfo()
    {
        // When no user is stored, DBUserModel becomes null and UserName and IsRemember keep their
        // current values.
        DBUserModel = await _appSession.GetUserFormDB();
        if (DBUserModel != null)
        {
            UserName = DBUserModel.UserName;
            IsRemember = DBUserModel.IsRemember;
        }
    }

    private Task InitSettingAsync()
    {
        // The settings view model is activated synchronously; the returned Task only lets this
        // step sit in an awaited chain.
        settingsViewModel.Activate();
        return Task.CompletedTask;
    }

    /// <summary>
    /// After a registration the user goes back to the login dialog.
    /// </summary>
    private async void OnRegisterDialogClosed() => await OpenUserLoginDialogAsync();

    private Task OpenBrowserAsync(string url)
    {
        // UseShellExecute makes the OS open the URL with its default handler, such as the browser.
        // On .NET Core it defaults to false, and Process.Start cannot run a URL without it.
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        return Task.CompletedTask;
    }
}
