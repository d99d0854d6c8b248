/*
 * Holds the state of the system diagnosis view model: injected services, timers, device online
 * flags, display texts, battery readings, fault-diagnosis collections and a login-state helper.
 * Every field is private, so only other parts of this partial class can read or write them.
 */
using Besst.Avalonia.Interfaces;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.DeviceTool;
using Besst.Core.Services.Abstractions.FirmWares;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using Besst.Core.Services.Abstractions.SystemDiagnosis;
using Besst.Core.Services.Abstractions.Models.Diagnosis;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;

namespace Besst.Core.ViewModels.Implementations.MainWindow.SystemDiagnosis
{
    public partial class SystemDiagnosisViewModel : ViewModelBase, ISystemDiagnosisViewModel
    {
        /// <summary>
        /// Being readonly, these service references can only be assigned in a constructor or an
        /// initializer.
        /// </summary>
        private readonly ILogger _logger;
        private readonly ILoginService _loginService;
        private readonly INotityService _notityService;
        private readonly IDeviceToolService _deviceToolService;
        private readonly ICanReadService _canReadService;
        private readonly ISystemDiagnosisService _systemDiagnosisService;
        private readonly IMainWindowProvider _mainWindowProvider;
        private readonly IFirmWareService _firmWareService;
        private readonly ILocalizationService _localizationService;
        private readonly ILanguageManager _languageManager;

        /// <summary>
        /// These are System.Threading.Timer instances, whose callbacks run on thread-pool threads.
        /// They are not readonly, so they can be replaced after construction.
        /// </summary>
        private Timer _checkCTLVolTimer;
        private Timer _autoCheckOnlineTimer;
        private int _checkOnlinePeriod;

        private bool _isSelfChoose;

        private bool _isFirstIn;
        private bool _isChanging;

        private bool _batOnline;
        private bool _ctlOnline;
        private bool _hmiOnline;
        private bool _iotOnline;
        private string _textMaximumCharacter;
        private string _textMaximumPicture;
        private string _textExportSuccessfully;
        private string _textExportFailed;
        private string _textReadStatusNone;
        private string _textReadStatusSuccess;
        private string _textReadStatusLost;
        private string _textNormal;
        private string _textAbnormal;
        /// <summary>
        /// Until assigned, these DateTime fields hold DateTime.MinValue.
        /// </summary>
        private DateTime lastCTLOnTime;
        private DateTime lastHMIOnTime;
        private bool isCTLOnHMIOff;

        private int ctlvolCount;

        /// <summary>
        /// Unit carries no data, so only the fact that this subject emits matters; as an ISubject
        /// it can both publish and be subscribed to.
        /// </summary>
        private ISubject<Unit> _cancel;


        private bool selectDevice;
        private float battSoc;
        private string battSum;
        private List<string> battVoltage;
        private List<float> battCurrent;
        private List<float> battTemp;
        private bool showMecDiagBtn;
        private bool showOrignalSwitchBtn;
        private string viewOrignalSwitchText2;
        private OriginalDataToGear originalData2OrGear2;

        /// <summary>
        /// The event is null while nobody subscribes, so code that raises it must check for null
        /// first.
        /// </summary>
        public event EventHandler<GoToMechanicalEventArgs> GoToMechanicalEvent;

        /// <summary>
        /// ObservableCollection raises CollectionChanged when items are added or removed, but
        /// assigning a new collection to this field raises nothing by itself.
        /// </summary>
        private ObservableCollection<DeviceBasic> _deviceList;

        private DiagnosisParts _curDiagnosisParts;


        private BatteryBasicInfo _batteryBasicInfo;
        private string _provider;

        ///故障部件
        private DiagnosisParts _exceptionParts;
        ///故障条目
        private ObservableCollection<DiagnosisItem> _faultItems;

        private DiagnosisItem _selectedFaultItem;

        //故障模块诊断
        private ObservableCollection<ErrorCode> _cuErrorDiagsList;
        private ErrorCode _cuErrorDiagItem;

        private MechanicalDiagnosisInfo _mecDiagInfo;

        /// <summary>
        /// ObservableAsPropertyHelper keeps the latest value emitted by an observable and raises a
        /// property change when that value changes.
        /// </summary>
        private ObservableAsPropertyHelper<LoginState> _loginState;
    }
}
