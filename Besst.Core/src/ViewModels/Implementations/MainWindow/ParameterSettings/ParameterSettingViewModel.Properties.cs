/*
 * Holds the bindable state of the parameter-settings screen: wheel size and circumference choices,
 * the maximum-speed choice, the assist, ratio and acceleration tables, and the commands the view
 * binds to. ReadInchInfoXml fills WheelSizes and WheelSizeCircumferenceDic from an XML file, then
 * selects the first wheel size; that choice fills the circumference list and its min and max.
 * SetWheel reads the current selections, or the hand-typed circumference, and rejects a missing,
 * zero or too-high speed or a non-default wheel size. If any value differs from the OldSelected*
 * snapshot, it saves an EDIT record of the old and new values. It then sends the values over
 * _canWriteService and copies them into RecordData on success. WheelSizeCircumferenceDic must be
 * assigned before ReadInchInfoXml or SetWheel's selections are used, because neither creates it.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using System.Xml;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using DynamicData;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Helpers;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Besst.Core.Services.Abstractions.Models.Users;

namespace Besst.Core.ViewModels.Implementations.MainWindow.ParameterSettings;

/// <summary>
/// 参数设置视图模型
/// </summary>
public partial class ParameterSettingViewModel : ViewModelBase, IValidatableViewModel,
    IParameterSettingViewModel
{
    #region Wheel size & Circumference

    /// <summary>
    /// 最小周长
    /// </summary>
    [Reactive]
    public partial Circumference CircumferenceMin { get; set; }

    /// <summary>
    /// 最大周长
    /// </summary>
    [Reactive]
    public partial Circumference CircumferenceMax { get; set; }

    /// <summary>
    /// 手输轮径
    /// </summary>
    [Reactive]
    public partial bool IsHandInput { get; set; }

    /// <summary>
    /// 轮径编辑端
    /// </summary>
    [Reactive]
    public partial string HandInput { get; set; }

    /// <summary>
    /// 手输轮径校验信息
    /// </summary>
    [Reactive]
    public partial string HandInputValidation { get; set; }

    /// <summary>
    /// 是否显示提示
    /// </summary>
    [Reactive]
    public partial bool IsShowTip { get; set; }

    /// <summary>
    /// 选中项
    /// </summary>
    public WheelSize SelectedWheelSize
    {
        get => _selectedWheelSize;
        set
        {
            // The assignment is raised first; the dictionary lookup below runs on every set, even
            // when the value did not change, and throws if WheelSizeCircumferenceDic is null.
            this.RaiseAndSetIfChanged(ref _selectedWheelSize, value);
            if (WheelSizeCircumferenceDic.ContainsKey(_selectedWheelSize))
            {
                // The first circumference in file order becomes the selection, while the min and
                // max come from sorting by Value. For example, values 2100, 2000, 2200 give
                // selected 2100, min 2000 and max 2200. An empty list sets all three to null.
                Circumferences = WheelSizeCircumferenceDic[_selectedWheelSize];
                if (Circumferences != null)
                {
                    SelectedCircumference = Circumferences.FirstOrDefault();
                    CircumferenceMin = Circumferences.OrderBy(x => x.Value).FirstOrDefault();
                    CircumferenceMax = Circumferences.OrderByDescending(x => x.Value).FirstOrDefault();
                }
            }
        }
    }

    /// <summary>
    /// This snapshot and the other OldSelected* properties are compared only in SetWheel, to decide
    /// whether a change record is written. When one is null, SetWheel falls back to the stored
    /// _speedLimit, _wheelDiam or _wheelSize value.
    /// </summary>
    public WheelSize OldSelectedWheelSize { get; set; }

    /// <summary>
    /// 选中项
    /// </summary>
    public Circumference SelectedCircumference
    {
        get => _circumference;
        set => this.RaiseAndSetIfChanged(ref _circumference, value);
    }

    public Circumference OldSelectedCircumference { get; set; }

    [Reactive]
    public partial Dictionary<WheelSize, ObservableCollection<Circumference>> WheelSizeCircumferenceDic { get; set; }

    #endregion

    #region Maximum speed

    /// <summary>
    /// 最大车速
    /// </summary>
    [Reactive]
    public partial ObservableCollection<RateLimiting> RateLimitings { get; set; }

    /// <summary>
    /// 选中项
    /// </summary>
    public RateLimiting SelectedRateLimiting
    {
        get => _rateLimiting;
        set
        {
            this.RaiseAndSetIfChanged(ref _rateLimiting, value);
            // Only a selected limit whose Value is exactly 0 shows _textNoSpeed. A null selection
            // or any other value clears the text.
            RateLimitingValidationText = _rateLimiting != null && _rateLimiting.Value == 0 ? _textNoSpeed : "";
        }
    }

    public RateLimiting OldSelectedRateLimiting { get; set; }

    /// <summary>
    /// 最大车速校验信息
    /// </summary>
    [Reactive]
    public partial string RateLimitingValidationText { get; set; }

    #endregion

    #region Speed A Gears

    /// <summary>
    /// 限速
    /// </summary>
    public ObservableCollection<SpeedLimit> SpeedLimits { get; set; }

    /// <summary>
    /// 限速
    /// </summary>
    public ReadOnlyObservableCollection<SpeedLimit> ViewSpeedLimits => _viewSpeedLimits;

    /// <summary>
    /// 限速
    /// </summary>
    [Reactive]
    public partial SourceList<SpeedLimit> UseSpeedLimits { get; set; }

    #endregion

    #region Assist A Power

    /// <summary>
    /// 助力功率
    /// </summary>
    public ObservableCollection<AssistPower> AssistPowers { get; set; }

    /// <summary>
    /// 助力功率
    /// </summary>
    public ReadOnlyObservableCollection<AssistPower> ViewAssistPowers => _viewAssistPowers;

    /// <summary>
    /// 助力功率
    /// </summary>
    [Reactive]
    public partial SourceList<AssistPower> UseAssistPowers { get; set; }

    /// <summary>
    /// 助力上限值
    /// </summary>
    [Reactive]
    public partial int UseRatioUpperLimit { get; set; }

    /// <summary>
    /// 起步助力角度
    /// </summary>
    [Reactive]
    public partial AssistPower StartupAngle { get; set; }

    /// <summary>
    /// 响应时间
    /// </summary>
    [Reactive]
    public partial AssistPower ResponseTime { get; set; }

    /// <summary>
    /// 起步助力角度转换值
    /// </summary>
    public double StartupAngleConversion { get; set; }

    #endregion

    #region Assist A Ratio

    /// <summary>
    /// 助力比
    /// </summary>
    public ObservableCollection<AssistRatio> AssistRatioes { get; set; }

    /// <summary>
    /// 助力比
    /// </summary>
    public ReadOnlyObservableCollection<AssistRatio> ViewAssistRatioes => _viewAssistRatioes;

    /// <summary>
    /// 助力比
    /// </summary>
    [Reactive]
    public partial SourceList<AssistRatio> UseAssistRatioes { get; set; }

    #endregion

    #region Start Acceleration

    /// <summary>
    /// 起步加速度
    /// </summary>
    public ObservableCollection<StartAcceleration> StartAccelerationes { get; set; }

    /// <summary>
    /// 起步加速度
    /// </summary>
    public ReadOnlyObservableCollection<StartAcceleration> ViewStartAccelerationes => _viewStartAccelerationes;

    /// <summary>
    /// 起步加速度
    /// </summary>
    [Reactive]
    public partial SourceList<StartAcceleration> UseStartAccelerationes { get; set; }

    #endregion

    #region Command

    /// <summary>
    /// 1、读取固件中参数并测试命令
    /// </summary>
    public ReactiveCommand<Unit, Unit> ReadTestCommand { get; }

    /// <summary>
    /// 读取车辆中参数
    /// </summary>
    public ReactiveCommand<Unit, ReadOrWriteParameterResult> ReadCommand { get; }

    /// <summary>
    /// 写入参数到车辆中
    /// </summary>
    public ReactiveCommand<Unit, ReadOrWriteParameterResult> WriteCommand { get; }

    /// <summary>
    /// 导出命令
    /// </summary>
    public ReactiveCommand<Unit, string> ExportCommand { get; }

    /// <summary>
    /// 读取客户参数命令
    /// </summary>
    public ReactiveCommand<Unit, ReadOrWriteParameterResult> ReadCustomerParamCommand { get; }

    /// <summary>
    /// 写入客户参数命令
    /// </summary>
    public ReactiveCommand<Unit, ReadOrWriteParameterResult> WriteCustomerParamCommand { get; }

    /// <summary>
    /// 导入客户参数命令
    /// </summary>
    public ReactiveCommand<Unit, string> ImportCustomerParamCommand { get; }

    /// <summary>
    /// 导出客户参数命令
    /// </summary>
    public ReactiveCommand<Unit, string> ExportCustomerParamCommand { get; }

    public ReactiveCommand<Unit, Unit> StartNotifyParsedCommand { get; }

    public ReactiveCommand<Unit, Unit> StopNotifyParsedCommand { get; }

    public ReactiveCommand<Unit, Unit> CancelCommand { get; }

    public ReactiveCommand<Unit, Unit> ShowTipCommand { get; }

    #endregion

    public ViewModelActivator Activator { get; }

    public ValidationContext ValidationContext { get; }

    public ReactiveCommand<bool?, Unit> HandInputCheckCommand { get; }

    public ReactiveCommand<Unit, bool> ResetCtlParmCommand { get; }
    public ReactiveCommand<Unit, bool> ResetCtlCustomerParmCommand { get; }
    public ReactiveCommand<Unit, Unit> CheckedCustomerCommand { get; }
    public ReactiveCommand<Unit, Unit> CheckedDelearCommand { get; }

    /// <summary>
    /// 读取配置文件InchInfo-en.xml
    /// </summary>
    public void ReadInchInfoXml()
    {
        try
        {
            // Only WheelSizes is created here. WheelSizeCircumferenceDic must already exist, or
            // the ContainsKey call below throws and the whole load ends in the catch.
            if (WheelSizes == null)
            {
                WheelSizes = new ObservableCollection<WheelSize>();
            }

            // The path is resolved under the application base directory. A missing file returns
            // quietly and leaves all lists and selections as they were.
            string path = AppDomain.CurrentDomain.BaseDirectory + "ConfigFiles/ParameterSetting/InchInfo-en.xml";
            if (!File.Exists(path))
            {
                return;
            }

            XmlDocument docs = new XmlDocument();
            docs.Load(path);
            XmlNode xmlInch = docs.SelectSingleNode("InchInfo");
            foreach (XmlNode inchTypesNode in xmlInch.SelectNodes("InchTypes"))
            {
                XmlElement node = (XmlElement)inchTypesNode;
                // Index and Inch are parsed with the invariant culture, so "27.5" reads the same
                // on every locale. A malformed attribute throws and stops the loop, but the nodes
                // already added stay in place.
                double index = double.Parse(node.GetAttribute("Index").ToString(), CultureInfo.InvariantCulture);
                float inch = float.Parse(node.GetAttribute("Inch").ToString(), CultureInfo.InvariantCulture);
                WheelSize wheelSize = new WheelSize()
                {
                    Index = index,
                    Inch = inch,
                    IsDefault = true,
                };
                // Duplicates in WheelSizes are found by Inch alone. A later InchTypes node with
                // the same Inch is not listed, yet its circumferences are still stored in the
                // dictionary under its own new WheelSize object.
                if (WheelSizes.FirstOrDefault(x => x.Inch == inch) == null)
                {
                    WheelSizes.Add(wheelSize);
                }

                if (!WheelSizeCircumferenceDic.ContainsKey(wheelSize))
                {
                    WheelSizeCircumferenceDic.Add(wheelSize, new ObservableCollection<Circumference>());
                }

                foreach (XmlNode item in node.ChildNodes)
                {
                    if (item.Name == "Item")
                    {
                        // Unlike Index and Inch, this parse uses the current culture, and its
                        // result is ignored. A value that fails to parse is added as a
                        // circumference of 0.
                        float.TryParse(((XmlElement)item).GetAttribute("Value").ToString(), out float value);
                        WheelSizeCircumferenceDic[wheelSize].Add(new Circumference()
                        {
                            Name = value,
                            Value = value,
                        });
                    }
                }
            }
            if (WheelSizes.Count > 0)
            {
                // Setting SelectedWheelSize runs its setter, which already assigns Circumferences,
                // the selection and the min and max. The block below sets the same three values
                // again from the same dictionary entry, but it does not touch Circumferences.
                SelectedWheelSize = WheelSizes.FirstOrDefault();
                if (WheelSizeCircumferenceDic.ContainsKey(SelectedWheelSize))
                {
                    var circumferences = WheelSizeCircumferenceDic[SelectedWheelSize];
                    SelectedCircumference = circumferences.FirstOrDefault();
                    CircumferenceMin = circumferences.OrderBy(x => x.Value).FirstOrDefault();
                    CircumferenceMax = circumferences.OrderByDescending(x => x.Value).FirstOrDefault();
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError("【ReadInchInfoXml】Error：" + ex.Message);
        }
    }

    /// <summary>
    /// 设置轮径速度限制
    /// </summary>
    /// <param name="ct"></param>
    /// <returns></returns>
    public async Task<bool> SetWheel(string sn, CancellationToken ct = default)
    {
        try
        {
            // The circumference sent to the device is a string. Hand input is used as typed;
            // otherwise it is the selected circumference's Value, or the stored _wheelSize when
            // nothing is selected.
            string WheelSize = _wheelSize.ToString();
            if (IsHandInput)
            {
                WheelSize = HandInput;
            }
            else
            {
                WheelSize = SelectedCircumference != null ? SelectedCircumference.Value.ToString() : _wheelSize.ToString();
            }
            // Cancellation is checked only here. The record save and the CAN write below are not
            // given ct.
            if (ct.IsCancellationRequested)
            {
                return false;
            }
            // A missing speed selection is reported through IsSpeedOver, the same flag used for a
            // zero or too-high speed.
            if (SelectedRateLimiting == null)
            {
                IsSpeedOver = true;
                return false;
            }
            // Speeds are handled ×100, so a selection of 25 becomes 2500. A zero speed is refused
            // unless _inRateLimitingWhitelists is set.
            float speedLimit = SelectedRateLimiting != null ? SelectedRateLimiting.Value * 100 : _speedLimit;
            if (!_inRateLimitingWhitelists && speedLimit == 0)
            {
                IsSpeedOver = true;
                return false;
            }
            // The cap is scaled the same way. For example, with _currentMaxRateLimiting at 32 the
            // cap is 3200, so choosing 35 (3500) is refused.
            var currentMaxRateLimiting = _currentMaxRateLimiting * 100;

            if (speedLimit > currentMaxRateLimiting)
            {
                IsSpeedOver = true;
                return false;
            }
            
            // The string form sent to the device uses the same ×100 scale, so 25 is sent as
            // "2500". The wheel diameter is sent as the selected Inch, or _wheelDiam when nothing
            // is selected.
            string speedValue = SelectedRateLimiting != null ? (SelectedRateLimiting.Value * 100).ToString() : _speedLimit.ToString();
            string wheelValue = SelectedWheelSize != null ? SelectedWheelSize.Inch.ToString() : _wheelDiam.ToString();

            // Wheel sizes loaded by ReadInchInfoXml always have IsDefault true. Any other selected
            // size stops the write and sets WheelSizeOutOfRange.
            if (SelectedWheelSize != null && !SelectedWheelSize.IsDefault)
            {
                WheelSizeOutOfRange = true;
                return false;
            }

            // The old and new values are compared as strings built the same way. Any difference in
            // diameter, speed or circumference saves an EDIT record whose JSON has "old" and "new"
            // objects. The record is saved before the write, so it exists even when the write then
            // fails.
            string speedOldValue = OldSelectedRateLimiting != null ? (OldSelectedRateLimiting.Value * 100).ToString() : _speedLimit.ToString();
            string wheelOldValue = OldSelectedWheelSize != null ? OldSelectedWheelSize.Inch.ToString() : _wheelDiam.ToString();
            string circumferenceOldValue = OldSelectedCircumference != null ? OldSelectedCircumference.Value.ToString() : _wheelSize.ToString();
            if (speedOldValue != speedValue || wheelOldValue != wheelValue || circumferenceOldValue != WheelSize)
            {
                ObjectRecordLog log = new ObjectRecordLog();
                log.SN= sn;
                log.Type = ObjectRecordType.EDIT;
                JObject jObject = new JObject();
                jObject[key: "old"] = new JObject();
                jObject[key: "old"]["Wheel Diameter"] = wheelOldValue;
                jObject[key: "old"]["Speed Limit"] = speedOldValue;
                jObject[key: "old"]["Circumference"] = circumferenceOldValue;
                jObject[key: "new"] = new JObject();
                jObject[key: "new"]["Wheel Diameter"] = wheelValue;
                jObject[key: "new"]["Speed Limit"] = speedValue;
                jObject[key: "new"]["Circumference"] = WheelSize;
                log.Data = jObject.ToString();
                await _appSession.SaveObjectRecord(log);
            }

            // The write result alone decides the return value. RecordData is updated only when it
            // reports success.
            bool bRet = await _canWriteService.setWheel(speedValue, wheelValue, WheelSize, "BF02");
            if (bRet)
            {
                LastWriteWeelTime = DateTime.Now;
                // The speed is scaled back for RecordData, so "2500" is stored as 25. If the
                // hand-typed circumference is not numeric, Convert.ToSingle throws here after the
                // write has already succeeded, and the catch returns false.
                RecordData["SpeedLimit"] = Convert.ToSingle(speedValue) / 100;
                RecordData["WheelDiam"] = float.Parse(wheelValue.ToString());
                RecordData["WheelSize"] = Convert.ToSingle(WheelSize);
            }
            return bRet;
        }
        catch (Exception ex)
        {
            // Every failure, including parse errors in the RecordData updates, is logged by
            // message only and reported as false.
            _logger.LogError("【SetWheel】Error：" + ex.Message);
            return false;
        }
    }
}
