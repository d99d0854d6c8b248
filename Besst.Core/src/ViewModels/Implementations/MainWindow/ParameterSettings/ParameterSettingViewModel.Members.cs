/*
 * The constructor stores the services, loads the settings tables with the XML readers, and binds
 * each editable list to a read-only view. It mirrors login and connection state and listens to the
 * controller's broadcast. It then builds each command from its method and attaches the handlers
 * that act on the command's busy state and results. The broadcast can update the cached wheel and
 * speed fields at any time; -999 in them means no report has arrived yet. The _text fields are
 * English defaults for the messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reactive;
using System.Reactive.Subjects;
using Besst.Avalonia.Interfaces;
using Besst.Core.Converters;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.FirmWares;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Besst.Core.Services.Abstractions.ParameterSettings;
using Besst.Core.Services.CanDataAnalysis.CanResponseEntity;
using Besst.Core.Services.CanResponse.CanDataStruct;
using Besst.Events;
using DynamicData;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Contexts;

namespace Besst.Core.ViewModels.Implementations.MainWindow.ParameterSettings;

/// <summary>
/// The services, state and events the other partial files of ParameterSettingViewModel use.
/// </summary>
public partial class ParameterSettingViewModel : IActivatableViewModel
{
    private readonly ILogger _logger;
    private readonly ICanReadService _canReadService;
    private readonly ICanWriteService _canWriteService;
    private readonly IParameterSettingService _parameterSettingService;
    private readonly ILoginService _appSession;
    private readonly INotityService _notifyService;
    private readonly IFirmWareService _firmWareService;
    private readonly IMainWindowProvider _mainWindowProvider;
    private readonly IResource _resource;
    private ISubject<Unit> _cancel = new Subject<Unit>();

    private ParamSetting1 _paramSetting1;
    private ParamSetting2 _paramSetting2;
    private CustomerParamSetting _customerParameter;
    private ReadOrWriteParameterResult readOrWriteParameterResult = new();

    private Dictionary<float, List<int>> _validGearDic = new();
    private float _totalGear;
    private float _speedLimitWidth;
    private float _assistPowerWidth;
    private float _assistRatioWidth;
    private float _startAcceleration;

    /// <summary>
    /// -999 until the controller reports the value.
    /// </summary>
    private float _speedLimit = -999f;
    /// <summary>
    /// Wheel diameter and circumference also stay -999 until the broadcast fills them.
    /// </summary>
    private float _wheelDiam = -999f;
    private float _wheelSize = -999f;

    /// <summary>
    /// The starting value of _currentMaxRateLimiting.
    /// </summary>
    private const int PrimitiveMaxRateLimiting = 25;
    private int _currentMaxRateLimiting = PrimitiveMaxRateLimiting;
    private bool _inRateLimitingWhitelists;
    private List<RateLimiting> _adjustRateLimitings = new();

    private WheelSize _selectedWheelSize;
    private Circumference _circumference;
    private RateLimiting _rateLimiting;
    private ReadOnlyObservableCollection<SpeedLimit> _viewSpeedLimits;
    private ReadOnlyObservableCollection<AssistPower> _viewAssistPowers;
    private ReadOnlyObservableCollection<AssistRatio> _viewAssistRatioes;
    private ReadOnlyObservableCollection<StartAcceleration> _viewStartAccelerationes;

    /// <summary>
    /// English defaults for status and error messages.
    /// </summary>
    private string _textWait = "Please wait…";
    private string _textReadSuccessfully = "Read successfully";
    private string _textReadFailed = "Read failed";
    private string _textSetSuccessfully = "Set successfully";
    private string _textSetFailed = "Set failed";
    private string _textOverSpeedLimpid = "The speed limit is over the allowed maximum";
    private string _textWheelSizeOutOfRange = "The wheel size is out of range";
    private string _textImportSuccessfully = "Import successfully";
    private string _textImporttFailed = "Import failed";
    private string _textExportSuccessfully = "Export successfully";
    private string _textExporttFailed = "Export failed";
    private string _textFileNotExist = "The file does not exist";
    private string _textNotFoundCtrl = "No controller found";
    private string _textNotMatch = "The file does not match the controller";
    private string _textNoSpeed = "No speed limit";
    private string _textZeroSpeed = "No speed limit";

    [Reactive] public partial ObservableCollection<WheelSize> WheelSizes { get; set; }
    [Reactive] public partial ObservableCollection<Circumference> Circumferences { get; set; }
    [Reactive] public partial bool IsSpeedOver { get; set; }
    [Reactive] public partial bool WheelSizeOutOfRange { get; set; }
    public IDictionary<string, float> RecordData { get; } = new Dictionary<string, float>();
    public DateTime LastWriteWeelTime { get; set; }
    public bool IsIndependentControl { get; set; }
    [Reactive] public partial bool IsShowIndependentControl { get; set; }
    [Reactive] public partial int SelectedParamNum { get; set; }
    [Reactive] public partial bool HasRead { get; set; }
    [Reactive] public partial LoginState LoginState { get; set; }
    [Reactive] public partial bool IsConnected { get; set; }
    [Reactive] public partial bool ReadActive { get; set; }
    [Reactive] public partial bool WriteActive { get; set; }
    [Reactive] public partial bool ResetActive { get; set; }
    [Reactive] public partial bool ImportActive { get; set; }
    [Reactive] public partial bool ExportActive { get; set; }
    [Reactive] public partial bool ReadCustomerActive { get; set; }
    [Reactive] public partial bool WriteCustomerActive { get; set; }
    [Reactive] public partial bool ResetCustomerActive { get; set; }
    [Reactive] public partial bool ImportCustomerActive { get; set; }
    [Reactive] public partial bool ExportCustomerActive { get; set; }

    /// <summary>
    /// The dealer import; its body is the ImportCommand method.
    /// </summary>
    public ReactiveCommand<Unit, string> ImportParamCommand { get; }

    public ParameterSettingViewModel(ILogger logger, ICanReadService canReadService, ICanWriteService canWriteService,
        IParameterSettingService parameterSettingService, ILoginService appSession, INotityService notifyService,
        IFirmWareService firmWareService, IMainWindowProvider mainWindowProvider, IResource resource)
    {
        _logger = logger;
        _canReadService = canReadService;
        _canWriteService = canWriteService;
        _parameterSettingService = parameterSettingService;
        _appSession = appSession;
        _notifyService = notifyService;
        _firmWareService = firmWareService;
        _mainWindowProvider = mainWindowProvider;
        _resource = resource;
        // Activator must exist before WhenActivated registers HandleActivation, which then runs
        // each time the view is activated.
        Activator = new ViewModelActivator();
        ValidationContext = new ValidationContext();
        this.WhenActivated(HandleActivation);

        // Nine assist levels, matching the nine level fields of ParamSetting1 and
        // CustomerParamSetting.
        _totalGear = 9.0f;
        // Set up before the readers below run.
        WheelSizeCircumferenceDic = new();
        // The tables are read in this order, before the lists below are bound.
        ReadValidGearXml();
        ReadInchInfoXml();
        ReadRateLimitingXml();
        ReadStartupAngleAndResponseTime();
        ReadSpeedLimitXml();
        ReadAssistPowersXml();
        ReadAssistRatioXml();
        ReadStartAccelerationXml();
        // Each source list is bound to its read-only view field, which then follows the source's
        // changes.
        UseSpeedLimits.Connect().Bind(out _viewSpeedLimits).Subscribe();
        UseAssistPowers.Connect().Bind(out _viewAssistPowers).Subscribe();
        UseAssistRatioes.Connect().Bind(out _viewAssistRatioes).Subscribe();
        UseStartAccelerationes.Connect().Bind(out _viewStartAccelerationes).Subscribe();

        // Login and connection state are mirrored into reactive properties.
        _appSession.LoginState.Subscribe(x => LoginState = x);
        _appSession.IsConnected.Subscribe(x => IsConnected = x);
        // The controller's 32/03 broadcast: speed limit (km/h x 100), wheel diameter and circumference.
        _notifyService.NotifyParsedEvent += (_, e) =>
        {
            // Broadcasts without WheelDiam are ignored; with it, WheelSize and SpeedLimit are read
            // without a check, and e.g. SpeedLimit 2500 is stored as 25.
            if (e.NotifyParsed.TryGetValue("WheelDiam", out var wheelDiam))
                (_wheelDiam, _wheelSize, _speedLimit) = (wheelDiam, e.NotifyParsed["WheelSize"], e.NotifyParsed["SpeedLimit"] / 100);
        };
        // Fires on a change of either HandInput or SelectedWheelSize but passes only HandInput;
        // WhenAnyValue also emits once when subscribed.
        this.WhenAnyValue(x => x.HandInput, x => x.SelectedWheelSize, (handInput, _) => handInput).Subscribe(x => OnSelectedWheelSizeChanged(x));

        // Observable-based commands pass their busy state and each result to separate handlers.
        ReadCommand = ReactiveCommand.CreateFromObservable(BasicReadCommandIObservable);
        ReadCommand.IsExecuting.Subscribe(BasicReadCommandIsExecuting);
        ReadCommand.Subscribe(BasicReadCommandNext);
        WriteCommand = ReactiveCommand.CreateFromObservable(BasicWriteCommandIObservable);
        WriteCommand.Subscribe(BasicWriteCommandNext);
        ReadCustomerParamCommand = ReactiveCommand.CreateFromObservable(ReadCustomerCommand);
        ReadCustomerParamCommand.IsExecuting.Subscribe(ReadCustomerCommandIsExecuting);
        ReadCustomerParamCommand.Subscribe(ReadCustomerCommandNext);
        WriteCustomerParamCommand = ReactiveCommand.CreateFromObservable(WriteCustomerCommand);
        WriteCustomerParamCommand.Subscribe(WriteCustomerCommandNext);
        // Each task-based command is paired with a handler that shows its result.
        ImportParamCommand = ReactiveCommand.CreateFromTask(ImportCommand);
        ImportParamCommand.Subscribe(DisPlayInfoDialogMessageImport);
        ExportCommand = ReactiveCommand.CreateFromTask(ExportParamAsync);
        ExportCommand.Subscribe(DisPlayInfoDialogMessageExport);
        ImportCustomerParamCommand = ReactiveCommand.CreateFromTask(ImportCustomerParamAsync);
        ImportCustomerParamCommand.Subscribe(DisPlayInfoDialogMessageImportResult);
        ExportCustomerParamCommand = ReactiveCommand.CreateFromTask(OnExportCommand);
        ExportCustomerParamCommand.Subscribe(OnExportCommandResult);
        ResetCtlParmCommand = ReactiveCommand.CreateFromTask(Reset);
        ResetCtlCustomerParmCommand = ReactiveCommand.CreateFromTask(ResetCustomerParam);
        CheckedDelearCommand = ReactiveCommand.CreateFromTask(OnSaveOriginalParametersCommand);
        CheckedCustomerCommand = ReactiveCommand.CreateFromTask(OnSaveFakeParametersCommand);
        // Takes the check box's nullable state as its parameter.
        HandInputCheckCommand = ReactiveCommand.CreateFromTask<bool?>(OnCheckBoxChanged);
        StartNotifyParsedCommand = ReactiveCommand.CreateFromTask(OnTabItemSelected);
        StopNotifyParsedCommand = ReactiveCommand.CreateFromTask(OnTabItemUnselected);
        ShowTipCommand = ReactiveCommand.CreateFromTask(OnExportCommandShowTipDialog);
        CancelCommand = ReactiveCommand.CreateFromTask(OnCancelCommand);
    }

    public event OpenDialogEventHandler OpenDialog;
    public event OpenDialogEventHandler CloseDialog;

    /// <summary>
    /// True when the typed circumference is no number or lies outside CircumferenceMin..Max.
    /// </summary>
    private bool CheckIsShowTip() =>
        !float.TryParse(HandInput, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
        || value < CircumferenceMin?.Value || value > CircumferenceMax?.Value;
}
