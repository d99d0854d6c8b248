/*
 * Constructor of the system diagnosis view model: it stores the injected services, seeds fixed
 * English messages, and builds the reactive commands behind the diagnosis screen. Choosing parts
 * or test systems opens a dialog, snapshots SelectedDiagnosisParts so cancel can restore it, and
 * on commit rebuilds DeviceBasices or DiagnosisItems from XML files under the application's base
 * directory. TestSystemCommand starts or stops a diagnosis run through SystemDiagnosis and flips
 * IsOnDiagnosis, which gates the normal and abnormal marking commands. Other commands handle
 * report dialogs, photo and video attachments, and navigation events. Activation subscribes to
 * notification and connection events, and deactivation unsubscribes them and interrupts a running
 * diagnosis.
 */
using Avalonia.Controls;

using Besst.Avalonia.Interfaces;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.DeviceTool;
using Besst.Core.Services.Abstractions.FirmWares;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Diagnosis;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using Besst.Core.Services.Abstractions.SystemDiagnosis;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using Besst.Events;
using Besst.Extensions;

using ElneLia;

using Microsoft.Extensions.Logging;

using ReactiveUI;

using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Xml;

namespace Besst.Core.ViewModels.Implementations.MainWindow.SystemDiagnosis;

public partial class SystemDiagnosisViewModel : ViewModelBase, ISystemDiagnosisViewModel
{

    public SystemDiagnosisViewModel(
        ILogger logger,
        ILoginService loginService, 
        INotityService notityService, 
        IDeviceToolService deviceToolService, 
        ICanReadService canReadService,
        ISystemDiagnosisService systemDiagnosisService,
        IMainWindowProvider mainWindowProvider,
        IFirmWareService firmWareService,
        Besst.Core.Services.Abstractions.ILocalizationService localizationService,
        Besst.Core.Services.Abstractions.ILanguageManager languageManager)
    {
        // Turns the check interval from seconds into milliseconds, for example 5 seconds gives
        // 5000.
        _checkOnlinePeriod = _checkOnlineSecond * 1000;
        // Fixed English texts shown by later dialogs; the 600-character and five-photo limits they
        // state are checked in CreateReportCommand and UploadImageCommand.
        _textMaximumCharacter = "A maximum of 600 characters including Spaces can be entered";
        _textMaximumPicture = "Upload up to five photos";
        _textExportSuccessfully = "Export successfully";
        _textExportFailed = "Export failed";
        _textReadStatusNone = "None";
        _textReadStatusSuccess = "Success";
        _textReadStatusLost = "Lost";
        _textNormal = "Normal";
        _textAbnormal = "Abnormal";
        // Both timestamps start at construction time, so any elapsed time measured from them
        // begins when the view model is created.
        lastCTLOnTime = DateTime.Now;
        lastHMIOnTime = DateTime.Now;
        // ReactiveUI needs this activator for the WhenActivated block at the end of the
        // constructor to run.
        Activator = new ViewModelActivator();
        // CancelCommand pushes a value into this subject so anything observing it can stop its
        // work.
        _cancel = new Subject<Unit>();
        // Created before the commands because every Show command clones it.
        SelectedDiagnosisParts = new DiagnosisParts();
        _logger = logger;
        _loginService = loginService;
        _notityService = notityService;
        _deviceToolService = deviceToolService;
        _canReadService = canReadService;
        _systemDiagnosisService = systemDiagnosisService;
        _mainWindowProvider = mainWindowProvider;
        _firmWareService = firmWareService;
        _localizationService = localizationService;
        _languageManager = languageManager;
        DeviceBasices = new ObservableCollection<Besst.Core.Services.Abstractions.Models.Diagnosis.DeviceBasic>();
        BatBasicInfo = new BatteryBasicInfo();
        // Runs only after every service field and collection above has been assigned.
        InitSystemDiagnosis();
        //服务选择
        ShowSelectListCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // Snapshot taken before the dialog opens; CancelSlectedCommand restores it if the user
            // backs out.
            CopySelectedDiagnosisParts = (DiagnosisParts)SelectedDiagnosisParts.Clone();
            await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel() { Identity = "ChoosePartDialog", Model = "SystemDiagnosis" }));
        });

        // Rebuilds the device list from the XML file, picks a selected device, then closes the
        // dialog.
        CommitSlectedCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            DeviceBasices.Clear();
            // The list is cleared before the file check, so when the file is missing the list
            // stays empty and the method returns without closing the dialog.
            string _path = AppDomain.CurrentDomain.BaseDirectory + "ConfigFiles/SystemDiagnosis/DeviceBasices-en.xml";
            if (!File.Exists(_path))
            {
                return;
            }
            XmlDocument xml = new XmlDocument();
            xml.Load(_path);
            // A document whose root element is not DeviceBasices makes SelectSingleNode return
            // null, and the loop throws.
            foreach (XmlNode node in xml.SelectSingleNode("DeviceBasices").SelectNodes("Item"))
            {
                XmlElement element = (XmlElement)node;
                var no = 0;
                var sort = 0;
                // A missing attribute yields an empty string, and a failed parse leaves 0, so
                // items without No or Sort all get 0.
                int.TryParse(element.GetAttribute("No").ToString(), out no);
                int.TryParse(element.GetAttribute("Sort").ToString(), out sort);
                string name = element.GetAttribute("Name").ToString();
                string imagePath = element.GetAttribute("ImagePath").ToString();
                string infoImagePath = element.GetAttribute("InfoImagePath").ToString();
                string union = element.GetAttribute("Union").ToString();
                // Each item's Union string decides both its device and whether it counts as
                // selected.
                bool isSelected = GetDeviceBasiceIsSelected(union);
                var deviceBasic = new Besst.Core.Services.Abstractions.Models.Diagnosis.DeviceBasic()
                {
                    Name = name,
                    ImagePath = imagePath,
                    InfoImagePath = infoImagePath,
                    Device = GetDeviceBasiceCommonDevice(union),
                    IsSelected = GetDeviceBasiceIsSelected(union),
                    Union = union,
                    Sort = sort,
                    SerialNumber = "",
                    HardwareVersion = "",
                    SoftwareVersion = "",
                    DeviceType = "",
                    IsReaded = false,
                    ReadStatus = "",
                    ReadResult = false,
                    DeviceInfoIsReading = false,
                    No = no,
                    IsAuth = true
                };
                // Only selected items are kept, and for each Sort value only the first one in file
                // order; for example, two items with Sort 2 keep the earlier one.
                if (DeviceBasices.FirstOrDefault(x => x.Sort == sort) == null && isSelected)
                {
                    DeviceBasices.Add(deviceBasic);
                }
            }
            // Fallback chain for the current device: the first selected entry, else the first
            // entry, else the first of AllDeviceBasices; if all are empty, SelectedDevice keeps
            // its previous value.
            if (DeviceBasices.Count(x => x.IsSelected) > 0)
            {
                SelectedDevice = DeviceBasices.FirstOrDefault(x => x.IsSelected);
            }
            else if (DeviceBasices.Count() > 0)
            {
                SelectedDevice = DeviceBasices.FirstOrDefault();
            }
            else if (AllDeviceBasices.Count() > 0)
            {
                SelectedDevice = AllDeviceBasices.FirstOrDefault();
            }

            // Records that the user chose the devices by hand; deactivation resets it.
            _isSelfChoose = true;
            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
        });

        CancelSlectedCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // Restores the snapshot taken when the dialog opened, discarding the user's edits.
            SelectedDiagnosisParts = (DiagnosisParts)CopySelectedDiagnosisParts.Clone();
            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
        });

        //电子或机械设备
        ReadBasicInfoCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // Reads basic information for every device in turn.
            await ReadAllDeviceBasicInfo();
        });
        ReadSingleInfoCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // Needs a selected device; with _selectedDevice null this throws.
            await ReadSingleDeviceBasicInfo(_selectedDevice.Device);
        });


        //诊断部位选择
        ShowSelectListDiagnosisCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // Shares the same snapshot field as the device dialog, so only the most recent
            // dialog's state can be restored.
            CopySelectedDiagnosisParts = (DiagnosisParts)SelectedDiagnosisParts.Clone();
            await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel() { Identity = "ChooseTestSystemDialog", Model = "SystemDiagnosis" }));
        });

        CommitSlectedDiagnosisCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // DeclaredOnly limits the flags to properties that DiagnosisParts declares itself,
            // leaving out inherited ones.
            List<bool> diagnosisPartList = new List<bool>();
            foreach (PropertyInfo property in SelectedDiagnosisParts.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                diagnosisPartList.Add((bool)property.GetValue(SelectedDiagnosisParts, null));
            }

            DiagnosisItems.Clear();
            // As with devices, DiagnosisItems is already cleared when a missing file ends the
            // command and leaves the dialog open.
            string path = AppDomain.CurrentDomain.BaseDirectory + "ConfigFiles/SystemDiagnosis/DiagnosisItems-en.xml";
            if (!File.Exists(path))
            {
                return;
            }
            XmlDocument xml = new XmlDocument();
            xml.Load(path);
            foreach (XmlNode node in xml.SelectSingleNode("DiagnosisItems").SelectNodes("Item"))
            {
                XmlElement element = (XmlElement)node;
                var no = 0;
                var sort = 0;
                int.TryParse(element.GetAttribute("No").ToString(), out no);
                int.TryParse(element.GetAttribute("Sort").ToString(), out sort);
                string name = element.GetAttribute("Name").ToString();
                string imagePath = element.GetAttribute("ImagePath").ToString();
                DiagnosisItem diagnosisItem = new DiagnosisItem()
                {
                    ImagePath = imagePath,
                    Name = name,
                    IsFail = false,
                    IsNormal = false,
                    IsSelected = true,
                    Sort = sort,
                    No = no,
                    IsReaded = false
                };
                // Reflection returns the properties SelectedDiagnosisParts declares, in order; an
                // item with Sort n is kept only when the flag at index n + 4 is true, so the first
                // four flags are skipped and, for example, Sort 0 reads flag 4. Every such property
                // must be a bool or the cast above throws, and a Sort that points past the flag
                // list throws an index error.
                if (DiagnosisItems.FirstOrDefault(x => x.Sort == sort) == null && diagnosisPartList[sort + 4])
                {
                    DiagnosisItems.Add(diagnosisItem);
                }
            }
            // The first kept item becomes the current step of the run.
            if (DiagnosisItems.Count > 0)
            {
                SelectedDiagnosisItem = DiagnosisItems.FirstOrDefault();
            }
            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
        });

        CancelSlectedDiagnosisCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            SelectedDiagnosisParts = (DiagnosisParts)CopySelectedDiagnosisParts.Clone();
            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
        });

        // Toggles a run: before starting, it awaits the power-on dialog; when stopping, it clears
        // each item's live readings so the next run starts from blanks. SystemDiagnosis gets true
        // to start and false to stop, and the flag flips only after it returns.
        TestSystemCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            if (!IsOnDiagnosis)
            {
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel() { Identity = "ShowPowerOnDialog", Model = "SystemDiagnosis", IsNeedClose = true }));
            }
            if (IsOnDiagnosis)
            {
                DiagnosisItems.ForEach(x =>
                {
                    x.CurrentGear = "";
                    x.CurrentSpeed = "";
                    x.RealTimeCurrent = "";
                    x.CurrentVoltage = "";
                    x.CurrentCandence = "";
                    x.HeadLightState = false;
                    x.HeadLightCommunicationState = false;
                    x.HeadLightIndicator = false;
                });
            }
            await SystemDiagnosis(!IsOnDiagnosis);
            IsOnDiagnosis = !IsOnDiagnosis;
        });
        // Only works during a run, and the Sort must match an item; otherwise the lookup returns
        // null and the next line throws.
        SelectedItemNormalCommand = ReactiveCommand.Create<int>((sort) =>
        {
            if (IsOnDiagnosis)
            {
                SelectedDiagnosisItem = DiagnosisItems.FirstOrDefault(x => x.Sort == sort);
                SelectedDiagnosisItem.IsReaded = true;
                SelectedDiagnosisItem.IsNormal = true;
                SelectedDiagnosisItem.IsFail = false;
            }
        });
        // Mirror of the normal command; IsNormal and IsFail are always set as opposites, and
        // IsReaded records that the item has a verdict.
        SelectedItemAbnormalCommand = ReactiveCommand.Create<int>((sort) =>
        {
            if (IsOnDiagnosis)
            {
                SelectedDiagnosisItem = DiagnosisItems.FirstOrDefault(x => x.Sort == sort);
                SelectedDiagnosisItem.IsReaded = true;
                SelectedDiagnosisItem.IsFail = true;
                SelectedDiagnosisItem.IsNormal = false;
            }
        });
        // Moves to the next step; SelectedDiagnosisItem must not be null.
        SelectedNextCommand = ReactiveCommand.Create(() =>
        {
            int selectIndex = SelectedDiagnosisItem.Sort;
            var selectIndexElement = DiagnosisItems.FirstOrDefault(x => x.Sort == selectIndex);
            // When the current item is last in the list, the electronic report notice opens before
            // the search below, which then finds nothing and leaves the selection unchanged.
            if (DiagnosisItems.IndexOf(selectIndexElement) + 1 == DiagnosisItems.Count)
            {
                // CreateReportCommand is assigned further down, but this lambda reads it only when
                // it runs; the command starts only once its Execute observable is subscribed.
                CreateReportCommand.Execute("Electronic").Subscribe();
            }
            // Looks for the next selected item by Sort up to 6, skipping gaps; for example, from
            // Sort 2 with no item at 3 it jumps to Sort 4.
            for (int i = selectIndex + 1; i < 7; i++)
            {
                var item = DiagnosisItems.FirstOrDefault(x => x.Sort == i);
                if (item != null && item.IsSelected)
                {
                    SelectedDiagnosisItem = item;
                    break;
                }
            }
        });
        //生产报告
        CreateReportCommand = ReactiveCommand.CreateFromTask<string>(async (type) =>
        {
            // Any exception, including a null MechanicalDiagnosisInfo, is logged here and not
            // passed to the caller.
            try
            {

                // A problem text of 600 characters passes, and 601 opens the error dialog and
                // stops.
                if (!string.IsNullOrWhiteSpace(MechanicalDiagnosisInfo.Problem) && MechanicalDiagnosisInfo.Problem.Length > 600)
                {
                    await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel() { Identity = "ErrorDialog", Message = _textMaximumCharacter }));

                    return;
                }
                // Electronic opens FmDigNoticeDialog and Mechanical opens EleDigNoticeDialog;
                // DirectlyGenerated builds the report straight away, and any other type does
                // nothing.
                if (type == "Electronic" || type == "Mechanical")
                {
                    await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>
                        (new MainDialogModel()
                        {
                            Identity = type == "Electronic" ? "FmDigNoticeDialog" : "EleDigNoticeDialog",
                            Model = "SystemDiagnosis"
                        }));
                }
                else if (type == "DirectlyGenerated")
                {
                    await GenerateReport();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not its stack trace.
                _logger.LogError($"【CreateReportCommand】发生错误：{ex.Message}");
            }
        });

        //关闭Dialog
        CloseDialogCommand = ReactiveCommand.CreateFromTask<string>(async (type) =>
        {
            // A failure from the close handler is logged rather than left to fault the command.
            try
            {
                await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"【CloseDialogCommand】发生错误：{ex.Message}");
            }
        });
        //关闭Dialog-跳转至机械诊断菜单
        GoToMechanicalCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // Both navigation commands raise the same event and tell the target menu apart only by
            // its Type string.
            GoToMechanicalEventArgs goToMechanicalEventArgs = new GoToMechanicalEventArgs();
            goToMechanicalEventArgs.Type = "Mechanical";
            GoToMechanicalEvent.Raise(this, goToMechanicalEventArgs);
            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
        });
        //关闭Dialog-跳转至电子诊断菜单
        GoToElectronicCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            GoToMechanicalEventArgs goToMechanicalEventArgs = new GoToMechanicalEventArgs();
            goToMechanicalEventArgs.Type = "Electronic";
            GoToMechanicalEvent.Raise(this, goToMechanicalEventArgs);

            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
        });
        //上传图片
        UploadImageCommand = ReactiveCommand.CreateFromTask<string>(async (type) =>
        {
            // Image accepts jpg, jpeg, bmp and png; any other type string means mp4 video.
            List<string> extensions = new List<string>();
            ObservableCollection<UploadFileInfo> uploadFiles = new ObservableCollection<UploadFileInfo>();
            if (type == "Image")
            {
                extensions = "jpg,jpeg,bmp,png".Split(",").ToList();
                // Each list is created on first use, so later adds go into the collection held by
                // MechanicalDiagnosisInfo.
                if (MechanicalDiagnosisInfo.ImageList == null)
                {
                    MechanicalDiagnosisInfo.ImageList = new ObservableCollection<UploadFileInfo>();
                }
                uploadFiles = MechanicalDiagnosisInfo.ImageList;
            }
            else
            {
                extensions = new List<string>() { "mp4" };
                if (MechanicalDiagnosisInfo.VideoList == null)
                {
                    MechanicalDiagnosisInfo.VideoList = new ObservableCollection<UploadFileInfo>();
                }
                uploadFiles = MechanicalDiagnosisInfo.VideoList;
            }
            var dialog = new OpenFileDialog
            {
                Filters = new List<FileDialogFilter>()
                {
                    new FileDialogFilter() {Extensions = extensions}
                },
                AllowMultiple = true
            };

            //获取主界面窗口
            var mainWindow = _mainWindowProvider.GetMainWindow();
            // ShowAsync returns null when the user cancels, and then nothing changes.
            string[]? result = await dialog.ShowAsync(mainWindow);

            if (result != null)
            {
                // The limit of five counts files already in the list being added to plus the new
                // picks, for example 3 attached and 3 chosen gives 6 and rejects the whole batch.
                var imageCount = uploadFiles.Count;
                if (result.Length + imageCount > 5)
                {
                    // The whole batch is rejected; none of the chosen files are added.
                    await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel() { Identity = "ErrorDialog", Message = _textMaximumPicture, IsNeedClose = true }));

                    return;
                }
                foreach (var path in result)
                {
                    // Each attachment gets a fresh Guid string, and DeleteImageCommand finds it
                    // later by that key.
                    UploadFileInfo uploadFile = new UploadFileInfo()
                    {
                        Path = path,
                        Guid = Guid.NewGuid().ToString()
                    };
                    uploadFiles.Add(uploadFile);
                }
                // HasImage always follows the image list, even after a video upload.
                MechanicalDiagnosisInfo.HasImage = MechanicalDiagnosisInfo.ImageList?.Count > 0;
            }
        });

        //删除图片
        DeleteImageCommand = ReactiveCommand.CreateFromTask<string>(async (guid) =>
        {
            // The string All clears every image by replacing the collection; any other value is
            // taken as one attachment's Guid.
            if (guid == "All")
            {
                MechanicalDiagnosisInfo.ImageList = new ObservableCollection<UploadFileInfo>();
            }
            else
            {
                ObservableCollection<UploadFileInfo> uploadFileInfos = MechanicalDiagnosisInfo.ImageList;
                if (uploadFileInfos != null)
                {
                    // An unknown Guid matches nothing and leaves the list as it was.
                    var item = uploadFileInfos.FirstOrDefault((x => x.Guid == guid));
                    if (item != null)
                    {
                        uploadFileInfos.Remove(item);
                    }
                }
            }
            // Reads Count directly, so when a single deletion runs with ImageList still null, this
            // line throws.
            MechanicalDiagnosisInfo.HasImage = MechanicalDiagnosisInfo.ImageList.Count > 0;
        });

        //取消按钮
        CancelCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // Only signals; whatever observes _cancel performs the actual stop.
            _cancel.OnNext(Unit.Default);
        });

        //更新登录状态
        _loginState = _loginService.LoginState.DistinctUntilChanged().ObserveOn(RxApp.MainThreadScheduler).ToProperty(this, x => x.LoginState, false);
        //激活事件
        this.WhenActivated(async disposable =>
        {
            // Runs on each activation of the view.
            _isFirstIn = true;
            // Shows the loading state when the online status is switching as the screen opens.
            if (NotityService.OnlineChanging)
            {
                ShowLoading();
            }
            // Parsing starts before the handler is attached; the disposal below detaches and stops
            // in reverse order.
            _notityService.StartParseNotityCan();
            _notityService.NotifyParsedEvent += _notityService_NotifyParsedEvent;
            device.bstConnetStatus += NotifyBstConnect;
            // A run still marked active from an earlier visit is stopped here and the flag
            // cleared.
            if (IsOnDiagnosis)
            {
                await SystemDiagnosis(!IsOnDiagnosis);
                IsOnDiagnosis = !IsOnDiagnosis;
            }
            //机械设备错误故障码
            MechanicalDiagnosisInfo.FirmWareErrorCodes = new ObservableCollection<Core.Services.Abstractions.Models.SystemDiagnosis.FirmWareErrorCode>();
            // The error-code list is rebuilt on every activation from ErrorCodes, so earlier
            // checkmarks are discarded.
            foreach (var item in ErrorCodes)
            {
                var errorCode = new Besst.Core.Services.Abstractions.Models.SystemDiagnosis.FirmWareErrorCode()
                {
                    Id = item.Id,
                    Name = item.Name,
                    IsChecked = false
                };
                MechanicalDiagnosisInfo.FirmWareErrorCodes.Add(errorCode);
            }

            // This disposable runs when the view deactivates.
            Disposable
                .Create(() =>
                {
                    _isSelfChoose = false;
                    _isFirstIn = false;
                    _notityService.NotifyParsedEvent -= _notityService_NotifyParsedEvent;
                    _notityService.StopParseNotityCan();
                    // Leaving in the middle of a run interrupts it in the background without
                    // awaiting; IsOnDiagnosis stays true, so the next activation stops the run
                    // properly.
                    if (IsOnDiagnosis)
                    {
                        //离开界面打断读取诊断信息
                        Task.Run(async () =>
                        {
                            // Removes the packet handler first so no more packets are processed
                            // while the device is switched back.
                            device.canpacketDelegate -= ProcessPacket;

                            await _deviceToolService.WakeUpAsync("0101");
                            await _deviceToolService.SwitchModel("00");
                            // The timer is disposed and cleared and its counter reset, so a later
                            // run starts a fresh count.
                            if (_checkCTLVolTimer != null)
                            {
                                _checkCTLVolTimer.Dispose();
                            }
                            _checkCTLVolTimer = null;
                            ctlvolCount = 0;
                        });
                    }
                    //离开心跳检测
                    device.bstConnetStatus -= NotifyBstConnect;
                })
                .DisposeWith(disposable);

        });
    }
}
