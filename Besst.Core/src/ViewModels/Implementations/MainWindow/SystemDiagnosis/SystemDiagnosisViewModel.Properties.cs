/*
 * Holds the state and commands of the system diagnosis screen: the full and filtered lists of
 * device models and diagnosis items, the current selections, error codes, battery and mechanical
 * diagnosis data, and the report, navigation and image commands. Properties marked Reactive get
 * change notification from the ReactiveUI source generator. SelectedDevice is hand-written so that
 * each non-null selection also gets its IOT and battery flags set from the category its Union maps
 * to.
 */
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using ElneLia.Common;
using DialogHost;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Splat;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Besst.Core.Services.Abstractions.Models.Diagnosis;
using Besst.Core.Services.CanDataAnalysis;
using Avalonia;
using Avalonia.Controls;

namespace Besst.Core.ViewModels.Implementations.MainWindow.SystemDiagnosis;

public partial class SystemDiagnosisViewModel : ViewModelBase, ISystemDiagnosisViewModel
{
    /// <summary>
    /// Backing field of SelectedDevice; assigning it directly skips both the change notification
    /// and the IsIOT/IsBat update done in the setter.
    /// </summary>
    private DeviceBasic _selectedDevice;

    /// 诊断工具转换器
    [Reactive] public partial OriginalDataToGear OriginalDataToGearConveter { get; set; }

    /// 当前软件支持的所有型号
    public ObservableCollection<DeviceBasic> AllDeviceBasices { get; set; }

    /// 当前要显示的型号
    [Reactive] public partial ObservableCollection<DeviceBasic> DeviceBasices { get; set; }

    /// 当前选择的诊断项，由于createRepotViewModel属性要用
    [Reactive] public partial DiagnosisParts SelectedDiagnosisParts { get; set; }

    /// 电池基础信息
    [Reactive] public partial BatteryBasicInfo BatBasicInfo { get; set; }

    /// 电池RMFCC信息
    [Reactive] public partial string BatRMFCC { get; set; }

    /// 当前选择的诊断项的副本，用于判断诊断零件是否改变
    [Reactive] private partial DiagnosisParts CopySelectedDiagnosisParts { get; set; }

    /// 当前的登录状态
    public LoginState LoginState => _loginState?.Value ?? default;

    /// 当前选择的型号
    public DeviceBasic SelectedDevice
    {
        get => _selectedDevice;
        set
        {
            // Notifies only when the value differs, but the lines below still run either way, so
            // re-selecting the same device recomputes its flags.
            this.RaiseAndSetIfChanged(ref _selectedDevice, value);

            // Clearing the selection leaves the flags on the previously selected device as they
            // were.
            if (_selectedDevice != null)
            {
                // The flags are written onto the selected object itself rather than kept in this
                // view model, and each flag classifies Union through its own call to
                // GetDeviceBasiceCommonDevice.
                _selectedDevice.IsIOT = GetDeviceBasiceCommonDevice(_selectedDevice.Union) == DEVICE.IOT;
                _selectedDevice.IsBat = GetDeviceBasiceCommonDevice(_selectedDevice.Union) == DEVICE.BAT;
            }
        }
    }

    /// 当前软件支持的所有诊断项
    public ObservableCollection<DiagnosisItem> AllDiagnosisItems { get; set; }

    /// 当前型号要显示的诊断项
    [Reactive] public partial ObservableCollection<DiagnosisItem> DiagnosisItems { get; set; }

    /// 当前所选的诊断项
    [Reactive] public partial DiagnosisItem SelectedDiagnosisItem { get; set; }

    /// 故障码集合
    [Reactive] public partial ObservableCollection<ErrorCode> ErrorCodes { get; set; }

    /// 当前所选的故障码
    [Reactive] public partial ErrorCode SelectedErrorCode { get; set; }

    /// 机械诊断信息
    [Reactive] public partial MechanicalDiagnosisInfo MechanicalDiagnosisInfo { get; set; }

    /// 生成报告
    public ReactiveCommand<string, System.Reactive.Unit> CreateReportCommand { get; }

    /// 判断报告需要跳转的命令
    public ReactiveCommand<string, System.Reactive.Unit> CloseDialogCommand { get; }

    /// 切换到机械诊断的命令
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> GoToMechanicalCommand { get; }

    /// 切换到电控诊断的命令
    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> GoToElectronicCommand { get; }

    /// 上传图片命令
    public ICommand UploadImageCommand { get; }

    /// 删除图片命令
    public ICommand DeleteImageCommand { get; }
}
