/*
 * Reads and writes the parameter page of the 漪控 device and imports saved parameters from XML
 * files. Each read or write command is an Observable.StartAsync pipeline. It first sets its own
 * busy flag and clears the other page buttons, then awaits the device service calls and returns a
 * ReadOrWriteParameterResult. A matching Next handler closes the progress dialog and shows a
 * success or error dialog. Writes need a login: when offline they open a login dialog and return
 * null, which the Next handlers ignore. After a successful or failed read, VerifyProAuths runs in
 * the background and updates IsAuth from the firmware service.
 */
using Avalonia.Controls;
using ElneLia.Common;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI.Validation.Extensions;

using Microsoft.Extensions.Logging;

using Besst.Events;
using Besst.Core.Services;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using Besst.Core.Services.CanDataAnalysis;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using Besst.Core.Services.Abstractions.Models.FirmWare;
using Avalonia.Threading;
using System.Xml;
using System.IO;
using Newtonsoft.Json.Linq;
using LiteDB;
using Avalonia;
using RestSharp;
using System.Collections.Concurrent;
using System.Globalization;
using Avalonia.Media.Immutable;
using Avalonia.Media;
using Avalonia.Utilities;

namespace Besst.Core.ViewModels.Implementations.MainWindow.ParameterSettings
{
    /// <summary>
    /// 参数设置，viewmodel
    /// </summary>
    public partial class ParameterSettingViewModel : ViewModelBase, IParameterSettingViewModel
    {
        /// <summary>
        /// 验证是否需要的固件包
        /// </summary>
        public async void VerifyProAuths()
        {
            // IsVerify keeps a second check from starting while one is still awaiting the device
            // or the firmware service; every exit path below resets it to false.
            if (IsVerify) return;
            IsVerify = true;
            //获取当前设备硬件和软件版本信息
            var deviceBasic = await _canReadService.ReadDeviceSoftAndHardVersionInfo(DEVICE.漪控);

            // Both version strings are required to describe the firmware entry, so the check stops
            // early and leaves IsAuth unchanged if either is blank.
            string hwv = deviceBasic.HardwareVersinNumber;
            string sfv = deviceBasic.SoftwareVersionNumber;
            if (string.IsNullOrWhiteSpace(hwv) || string.IsNullOrWhiteSpace(sfv))
            {
                IsVerify = false;
                return;
            }
            List<FirmWare> vs = new();
            vs.Add(new FirmWare
            {
                Device = DEVICE.漪控,
                HardwareVersion = hwv,
                SoftwareVersion = sfv
            });
            // A single entry for the 漪控 device is sent. IsAuth changes only when the call reports
            // Result true and returns an output for that device; otherwise the previous value
            // stays.
            VerifyProAuthSyncResult verifyFirmWareSyncResult = await _firmWareService.VerifyProAuths(vs, 1);
            if (verifyFirmWareSyncResult.Result)
            {
                VerifyProAuthOutput? zq = verifyFirmWareSyncResult.VerifyProAuthOutputs.FirstOrDefault(x => x.Device == DEVICE.漪控);
                if (zq != null) //包含在要刷固件包列表里
                {
                    // IsAuth becomes true only for AuthStatus.AUTH. Any other status sets it to
                    // false.
                    IsAuth = zq.Status == Core.Services.Abstractions.Models.Enums.AuthStatus.AUTH;
                }
            }
            IsVerify = false;
        }

        /// <summary>
        /// 选择轮径改变
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string OnSelectedWheelSizeChanged(string val)
        {
            // The tip is only recomputed in hand-input mode, because only hand-typed values can
            // trigger it.
            if (IsHandInput)
            {
                IsShowTip = CheckIsShowTip();
            }
            // A new wheel size clears any earlier validation message. The empty return value is
            // the handler's result.
            HandInputValidation = "";
            return "";
        }
        /// <summary>
        /// 选择动力分级改变
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string OnSelectedRateLimitingChanged(string val)
        {
            // Changing the power grade only clears the hand-input validation message; nothing else
            // depends on it here.
            HandInputValidation = "";
            return "";
        }

        /// <summary>
        /// 读取驾驶者设置、隐藏设置、动力设置
        /// </summary>
        /// <returns></returns>
        private async Task CalRead()
        {
            // The work runs on a pool thread and is awaited, so CalRead returns once the values
            // are loaded, and an exception reaches the caller.
            await Task.Run(() =>
            {
                //读取出所有动力分级等级相关参数值
                _totalGear = 9.0f;
                // These four reads refill SpeedLimits, AssistPowers, AssistRatioes and
                // StartAccelerationes before their values are copied below.
                ReadSpeedLimitXml();
                ReadAssistPowersXml();
                ReadAssistRatioXml();
                ReadStartAccelerationXml();
                // 保存各指标原始值
                var originalSpeedLimits = ParameterSettingViewModel.DeepCopy<ObservableCollection<SpeedLimit>>.DeepCopyObjectByXml(SpeedLimits);
                // XML deep copies keep the loaded values, because the loops below overwrite the
                // live items in the same collections.
                var originalAssistPowers = ParameterSettingViewModel.DeepCopy<ObservableCollection<AssistPower>>.DeepCopyObjectByXml(AssistPowers);
                var originalAssistRatioes = ParameterSettingViewModel.DeepCopy<ObservableCollection<AssistRatio>>.DeepCopyObjectByXml(AssistRatioes);
                var originalStartAccelerationes = ParameterSettingViewModel.DeepCopy<ObservableCollection<StartAcceleration>>.DeepCopyObjectByXml(StartAccelerationes);
                // 等待UI稳定
                Thread.Sleep(200);
                //速度上限
                for (var i = 0; i < originalSpeedLimits.Count; i++)
                {
                    // Each item is first moved to its Min and then back to the saved value. The
                    // final assignment is therefore a real change unless the saved value equals
                    // Min. For example, with Min 10 and saved 25 the Value goes 25 → 10 → 25.
                    SpeedLimits[i].Value = (int)originalSpeedLimits[i].Min;
                    SpeedLimits[i].Value = originalSpeedLimits[i].Value;
                }

                //助力开始 是 助力力度
                for (var i = 0; i < originalAssistPowers.Count; i++)
                {
                    // Same two-step reset as the speed limits: Min first, then the saved value.
                    AssistPowers[i].Value = (int)originalAssistPowers[i].Min;
                    AssistPowers[i].Value = originalAssistPowers[i].Value;
                }

                //助力倍数
                for (var i = 0; i < originalAssistRatioes.Count; i++)
                {
                    // Same two-step reset for the assist ratios.
                    AssistRatioes[i].Value = (int)originalAssistRatioes[i].Min;
                    AssistRatioes[i].Value = originalAssistRatioes[i].Value;
                }

                //启动加速度
                for (var i = 0; i < originalStartAccelerationes.Count; i++)
                {
                    // Same two-step reset for the start accelerations.
                    StartAccelerationes[i].Value = (int)originalStartAccelerationes[i].Min;
                    StartAccelerationes[i].Value = originalStartAccelerationes[i].Value;
                }
            });
        }
        /// <summary>
        /// 驾驶者设置、隐藏设置、动力设置
        /// </summary>
        /// <returns></returns>
        private IObservable<ReadOrWriteParameterResult?> BasicReadCommandIObservable()
        {
            // StartAsync passes a cancellation token into the read. TakeUntil(_cancel) ends the
            // sequence without a value once _cancel emits.
            return Observable.StartAsync(async ct =>
            {
                //先禁用掉其他按钮
                ReadActive = true;
                // ReadActive marks this command as busy. Deriving the other flags from it keeps
                // write, reset, import and export in the opposite state while the read runs.
                WriteActive = !ReadActive;
                ResetActive = !ReadActive;
                ImportActive = !ReadActive;
                ExportActive = !ReadActive;

                // Read on the caller's thread: the read sets the page's lists and selections.
                return await ReadDealerParamsAsync(ct);
            }).TakeUntil(_cancel);
        }
        /// <summary>
        /// 驾驶者设置、隐藏设置、动力设置，执行中，弹框提示
        /// </summary>
        /// <param name="isExecuting"></param>
        private async void BasicReadCommandIsExecuting(bool isExecuting)
        {
            if (isExecuting)
            {
                // The progress dialog opens when the command starts executing.
                // BasicReadCommandNext closes it once a result arrives.
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel { Identity = "InProgress", Message = _textWait, Model = "ParameterSetting" }));
            }
        }
        /// <summary>
        /// 驾驶者设置、隐藏设置、动力设置，获取结果
        /// </summary>
        /// <param name="x"></param>
        private async void BasicReadCommandNext(ReadOrWriteParameterResult x)
        {
            // HasRead and the dialog choice below both depend on this flag.
            bool isAllSuccess = x.IsSuccess;
            // 后台更新固件信息（不阻塞）
            _ = Task.Run(() =>
            {
                // The check is fire-and-forget on a pool thread, so the result dialog is not
                // delayed by the device and firmware calls.
                VerifyProAuths();
            });
            // HasRead follows the read outcome.
            HasRead = isAllSuccess;
            //关闭弹框
            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
            // The success or error text is chosen here, and the dialog identity below is chosen
            // from the same flag.
            string message = isAllSuccess ? _textReadSuccessfully : _textReadFailed;
            //打开弹框
            await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel
            {
                Identity = isAllSuccess ? "SuccessDialog" : "ErrorDialog",
                Message = message,
                IsNeedClose = true,
            }));
        }
        /// <summary>
        /// 客户可修改参数，获取
        /// </summary>
        /// <returns></returns>
        private IObservable<ReadOrWriteParameterResult?> ReadCustomerCommand()
        {
            // Mirrors the dealer read, but uses the customer flags and ReadCustomerParamsAsync. It
            // is also cut short by _cancel.
            return Observable.StartAsync(async ct =>
            {
                //先禁用掉其他按钮
                ReadCustomerActive = true;
                // ReadCustomerActive marks the customer read as busy. The other customer buttons
                // take the opposite state.
                WriteCustomerActive = !ReadCustomerActive;
                ResetCustomerActive = !ReadCustomerActive;
                ImportCustomerActive = !ReadCustomerActive;
                ExportCustomerActive = !ReadCustomerActive;

                // The success flag comes from ReadCustomerParamsAsync, which fills the shared result
                // object; like the dealer read it runs on the caller's thread.
                return await ReadCustomerParamsAsync(ct);
            }).TakeUntil(_cancel);
        }

        /// <summary>
        /// 客户可修改参数，获取,执行中，弹框提示
        /// </summary>
        /// <param name="isExecuting"></param>
        private async void ReadCustomerCommandIsExecuting(bool isExecuting)
        {
            if (isExecuting)
            {
                // Progress dialog for the customer read; ReadCustomerCommandNext closes it.
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel { Identity = "InProgress", Message = _textWait, Model = "ParameterSetting" }));
            }
        }

        /// <summary>
        /// 客户可修改参数，获取到结果
        /// </summary>
        /// <param name="x"></param>
        private async void ReadCustomerCommandNext(ReadOrWriteParameterResult x)
        {
            // Same outcome handling as the dealer read. It also triggers the background firmware
            // check.
            bool isAllSuccess = x.IsSuccess;
            // 后台更新固件信息（不阻塞）
            _ = Task.Run(() =>
            {
                VerifyProAuths();
            });
            // The customer read sets the same HasRead flag as the dealer read, so whichever read
            // finishes last decides it.
            HasRead = isAllSuccess;

            //关闭弹框
            await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));

            // Success and failure messages are the same texts used by the dealer read.
            string message = isAllSuccess ? _textReadSuccessfully : _textReadFailed;

            //打开弹框
            await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel
            {
                Identity = isAllSuccess ? "SuccessDialog" : "ErrorDialog",
                Message = message,
                IsNeedClose = true,
            }));
        }

        /// <summary>
        /// 驾驶者设置、隐藏设置、动力设置，执行命令处理
        /// </summary>
        /// <returns></returns>
        private IObservable<ReadOrWriteParameterResult?> BasicWriteCommandIObservable()
        {
            // Write pipeline: login check, progress dialog, then three device writes in a fixed
            // order on a pool thread. Any failed step returns the result with IsSuccess still
            // false.
            return Observable.StartAsync(async ct =>
            {
                //先禁用掉其他按钮
                WriteActive = true;
                // WriteActive marks the write as busy. Reset, read, import and export take the
                // opposite state.
                ResetActive = !WriteActive;
                ReadActive = !WriteActive;
                ImportActive = !WriteActive;
                ExportActive = !WriteActive;

                // Writing requires a login. A null result means the login prompt was shown
                // instead, and BasicWriteCommandNext skips null, so no result dialog appears.
                if (LoginState == LoginState.OffLine)
                {
                    // The offline case shows the login dialog instead of the progress dialog.
                    await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel { Identity = "PreUserLoginDialog", Model = "ParameterSetting" }));
                    return null;
                }
                // The progress dialog opens only once the login check has passed.
                // BasicWriteCommandNext closes it.
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel { Identity = "InProgress", Message = _textWait, Model = "ParameterSetting" }));
                // One result object is shared by every exit of the pool-thread block. It starts as
                // a failure, so early returns report failure without further changes.
                var readOrWriteParameterResult = new ReadOrWriteParameterResult()
                {
                    IsSuccess = false,
                    Message = "",
                };

                return await Task.Run(async () =>
                {
                    //如果手动输入的文本检测有提示，则不允许下发
                    if ((IsHandInput && IsShowTip))
                    {
                        // A hand-typed value whose tip is still showing blocks the whole write.
                        // The result stays a failure.
                        return readOrWriteParameterResult;
                    }
                    var deviceBasic = await _canReadService.ReadDeviceBasicInfo(DEVICE.漪控);
                    // The serial number is passed to every write step. When the device returns no
                    // info or a blank serial, the fixed literal serial is used instead.
                    var sn = (deviceBasic == null || string.IsNullOrWhiteSpace(deviceBasic.SerialNumber)) ? "123456789" : deviceBasic.SerialNumber;

                    #region a)	下发辅助控制器【轮径设置】

                    // Both flags are cleared before SetWheel so that BasicWriteCommandNext only
                    // sees values set by this write.
                    IsSpeedOver = false;
                    WheelSizeOutOfRange = false;
                    var setWheelRes = await SetWheel(sn, ct);
                    // The pause follows the wheel write whether it succeeded or not, and runs
                    // before the next write step.
                    Thread.Sleep(800);
                    if (!setWheelRes)
                    {
                        return readOrWriteParameterResult;
                    }

                    #endregion

                    #region e)	写入辅助控制器【动力设置】

                    // The power settings are written only after the wheel size write succeeds.
                    var setParam1Res = await SetParam1(sn, ct);
                    // A shorter pause separates the power write from the driver and hidden
                    // settings write.
                    Thread.Sleep(250);
                    if (!setParam1Res)
                    {
                        return readOrWriteParameterResult;
                    }

                    #endregion

                    #region h)	写入辅助控制器【驾驶者设置】，【隐藏设置】

                    // The last step writes the driver and hidden settings. Its failure also leaves
                    // IsSuccess false.
                    var setParam2Res = await SetParam2(sn, ct);
                    if (!setParam2Res)
                    {
                        return readOrWriteParameterResult;
                    }

                    #endregion
                    // Every earlier failure has already returned, so reaching this line means all
                    // three steps returned true.
                    readOrWriteParameterResult.IsSuccess = setParam1Res && setParam2Res && setWheelRes;
                    return readOrWriteParameterResult;

                }, ct);

            }).TakeUntil(_cancel);
        }
        /// <summary>
        /// 驾驶者设置、隐藏设置、动力设置，执行结果
        /// </summary>
        /// <param name="x"></param>
        private async void BasicWriteCommandNext(ReadOrWriteParameterResult? x)
        {
            // A null result means the login dialog was shown instead of a write, so no progress
            // dialog is open and no result dialog is shown.
            if (x != null)
            {
                bool isAllSuccess = x.IsSuccess;
                //关闭弹框
                await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));

                // Override order matters: the speed-over text replaces the default message, and
                // the wheel-size text replaces both when both flags are set. The dialog identity
                // still follows IsSuccess.
                string message = isAllSuccess ? _textSetSuccessfully : _textSetFailed;
                if (IsSpeedOver)
                {
                    message = _textOverSpeedLimpid;
                }
                if (WheelSizeOutOfRange)
                {
                    message = _textWheelSizeOutOfRange;
                }
                //打开弹框
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel
                {
                    Identity = isAllSuccess ? "SuccessDialog" : "ErrorDialog",
                    Message = message,
                    IsNeedClose = true,
                }));
            }
        }

        /// <summary>
        /// 客户可修改参数，写入
        /// </summary>
        /// <returns></returns>
        private IObservable<ReadOrWriteParameterResult?> WriteCustomerCommand()
        {
            // The customer write has the same login gate and progress dialog as the dealer write,
            // but performs a single SetCustomerParam call.
            return Observable.StartAsync(async ct =>
            {
                // WriteCustomerActive marks the customer write as busy. The other customer buttons
                // take the opposite state.
                WriteCustomerActive = true;
                ReadCustomerActive = !WriteCustomerActive;
                ResetCustomerActive = !WriteCustomerActive;
                ImportCustomerActive = !WriteCustomerActive;
                ExportCustomerActive = !WriteCustomerActive;

                if (LoginState == LoginState.OffLine)
                {
                    // The offline customer write opens its own login dialog identity and returns
                    // null, which WriteCustomerCommandNext skips.
                    await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel { Identity = "PreUserLoginForCustomerParamDialog", Model = "ParameterSetting" }));
                    return null;
                }
                // The progress dialog for the customer write is closed by
                // WriteCustomerCommandNext.
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel { Identity = "InProgress", Message = _textWait, Model = "ParameterSetting" }));
                var readOrWriteParameterResult = new ReadOrWriteParameterResult()
                {
                    IsSuccess = false,
                    Message = "",
                };

                return await Task.Run(async () =>
                {
                    var deviceBasic = await _canReadService.ReadDeviceBasicInfo(DEVICE.漪控);
                    // Same serial number fallback as the dealer write when the device info or its
                    // serial is blank.
                    var sn = (deviceBasic == null || string.IsNullOrWhiteSpace(deviceBasic.SerialNumber)) ? "123456789" : deviceBasic.SerialNumber;
                    var setCustomerParamRes = await SetCustomerParam(sn, ct);
                    // The whole customer write succeeds or fails with this one call.
                    readOrWriteParameterResult.IsSuccess = setCustomerParamRes;
                    return readOrWriteParameterResult;

                }, ct);

            }).TakeUntil(_cancel);
        }
        /// <summary>
        /// 客户可修改参数，执行结果
        /// </summary>
        /// <param name="x"></param>
        private async void WriteCustomerCommandNext(ReadOrWriteParameterResult? x)
        {
            // Null comes from the offline path, where the login dialog is already shown instead.
            if (x != null)
            {
                bool isAllSuccess = x.IsSuccess;
                //关闭弹框
                await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));

                // Unlike the dealer write, no speed or wheel-size override applies here.
                string message = isAllSuccess ? _textSetSuccessfully : _textSetFailed;

                //打开弹框
                await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel
                {
                    Identity = isAllSuccess ? "SuccessDialog" : "ErrorDialog",
                    Message = message,
                    IsNeedClose = true,
                }));
            }
        }

        /// <summary>
        /// 导入
        /// </summary>
        /// <returns></returns>
        private async Task<string?> ImportCommand()
        {
            // ImportActive marks the import as busy and clears the read, write, reset and export
            // buttons.
            ImportActive = true;
            ReadActive = !ImportActive;
            WriteActive = !ImportActive;
            ResetActive = !ImportActive;
            ExportActive = !ImportActive;
            // An empty msg means success. A cancelled file dialog returns null, and any other
            // outcome returns the text of a failure message.
            string msg = string.Empty;
            try
            {
                //这个目录要提前创建好
                string path = string.Empty;
                // The last folder stored in the database is the dialog's start folder. If none is
                // stored, a Config folder under the application base directory is used and created
                // when missing.
                var filePath = await _parameterSettingService.GetImportFilePathFromDB();
                if (filePath != null && !string.IsNullOrWhiteSpace(filePath.Path))
                {
                    path = filePath.Path;
                }
                else
                {
                    path = AppDomain.CurrentDomain.BaseDirectory + "Config";
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                // The dialog filter limits selection to .xml files.
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filters = new List<FileDialogFilter>()
                {
                    new FileDialogFilter
                    {
                        Extensions = new List<string>()
                        {
                            "xml"
                        }
                    }
                };
                dialog.Directory = path;
                var window = _mainWindowProvider.GetMainWindow();
                string[]? res = await dialog.ShowAsync(window);
                //选择文件取消
                if (res == null)
                {
                    // Null from ShowAsync means the user cancelled. No progress dialog has been
                    // opened yet, so there is nothing to close.
                    return null;
                }
                // The progress dialog is opened through the main-thread scheduler. The import loop
                // continues without waiting for it.
                Observable.Return(Unit.Default)
                    .ObserveOn(RxApp.MainThreadScheduler).Subscribe(async (unit) =>
                    {
                        await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel { Identity = "InProgress", Message = _textWait, Model = "ParameterSetting" }));
                    });
                // Each selected file is processed in turn. The first file that fails a check
                // returns its message at once, and later files are skipped.
                foreach (var item in res)
                {
                    string filePathNow = item;
                    if (!File.Exists(filePathNow))
                    {
                        msg = _textFileNotExist;
                        return msg;
                    }
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(filePathNow);

                    // The root ParamConfig element must carry a non-blank HardwareVersion
                    // attribute, or the import stops with the not-found message.
                    var xn = xmlDoc.SelectSingleNode("ParamConfig");
                    var hardwareVersion = xn.Attributes["HardwareVersion"] != null ? xn.Attributes["HardwareVersion"].Value : "";
                    if (string.IsNullOrWhiteSpace(hardwareVersion))
                    {
                        msg = _textNotFoundCtrl;
                        return msg;
                    }
                    if (!IsConnected)
                    {
                        // When no device is connected, one connection attempt is made before
                        // checking IsConnected again.
                        await _parameterSettingService.ConnectionAsync(true);
                        Thread.Sleep(200);//要等待串口打开，要不获取设备信息有时会出错
                        
                    }
                    if (IsConnected)//需要连接成功设备后验证设备一致性
                    {
                        var deviceBasic = await _canReadService.ReadDeviceBasicInfo(DEVICE.漪控);
                        // The file's hardware version must equal the connected device's hardware
                        // version exactly, or nothing from the file is applied.
                        if (hardwareVersion != deviceBasic.HardwareVersinNumber)
                        {
                            msg = _textNotMatch;
                            return msg;
                        }
                        foreach (XmlNode xx in xn.SelectNodes("Item"))
                        {
                            XmlElement xe = (XmlElement)xx;
                            string name = xe.GetAttribute("Name").ToString();
                            Single value = 0;
                            // TryParse failures leave value and index at 0, so an unparsable Value
                            // applies 0 and an unparsable Index targets the first item.
                            Single.TryParse(xe.GetAttribute("Value").ToString(), out value);
                            int index = 0;
                            int.TryParse(xe.GetAttribute("Index").ToString(), out index);
                            // Name matching uses Contains, so any name that includes SpeedLimit is
                            // applied. The index must be at most 9.
                            if (name.Contains("SpeedLimit") && index <= 9)
                            {
                                var max = (int)SpeedLimits[index].Max;
                                var min = (int)SpeedLimits[index].Min;
                                int now = Convert.ToInt32(value);
                                // The imported value is rounded by Convert.ToInt32 and clamped to
                                // the item's range. For example, with Min 10, Max 25 and value
                                // 30.4, it rounds to 30 and then clamps to 25.
                                SpeedLimits[index].Value = now > max ? max : now < min ? min : now;

                            }
                            if (name.Contains("AssistPower") && index <= 9)
                            {
                                var max = (int)AssistPowers[index].Max;
                                var min = (int)AssistPowers[index].Min;
                                int n = Convert.ToInt32(value);
                                // Assist power values are clamped the same way: with Min 0, Max
                                // 100 and -5, the result is 0.
                                AssistPowers[index].Value = n > max ? max : n < min ?
                                    min : n;
                            }
                            if (name == "StartAcc")
                            {
                                // StartAcc and StartAngle are applied unclamped, rounded to the
                                // nearest integer.
                                ResponseTime.Value = Convert.ToInt32(value);
                            }
                            if (name == "StartAngle")
                            {
                                StartupAngle.Value = Convert.ToInt32(value);
                            }
                            if (name == "WheelSize")
                            {
                                if (SelectedWheelSize == null)
                                {
                                    SelectedWheelSize = new WheelSize();
                                }
                                // The selected wheel size becomes the item whose Inch equals the
                                // file value, or null when none matches.
                                SelectedWheelSize = WheelSizes.FirstOrDefault(x => x.Inch == value);
                            }
                            if (name == "Circumference")
                            {
                                // The circumference lookup is keyed by the current
                                // SelectedWheelSize, so it depends on a WheelSize item having been
                                // applied earlier in the file.
                                var circumferenceList = WheelSizeCircumferenceDic[SelectedWheelSize];
                                if (circumferenceList != null)
                                {
                                    var matchedCircumference = circumferenceList.FirstOrDefault(x => x.Value == value);
                                    // The first circumference is used when the value isn't in the
                                    // list.
                                    if (matchedCircumference == null)
                                    {
                                        matchedCircumference = circumferenceList.FirstOrDefault();
                                    }
                                    // The bounds are the smallest and largest circumference values
                                    // in the list, whatever the list order.
                                    SelectedCircumference = matchedCircumference;
                                    CircumferenceMin = circumferenceList.OrderBy(x => x.Value).FirstOrDefault();
                                    CircumferenceMax = circumferenceList.OrderByDescending(x => x.Value).FirstOrDefault();
                                    // The raw file value is also placed in the hand-input text, so
                                    // a later hand-input check sees the imported number.
                                    HandInput = value.ToString();
                                }
                            }
                            if (name == "RateLimiting")
                            {
                                if (SelectedRateLimiting == null)
                                {
                                    SelectedRateLimiting = new RateLimiting();
                                }
                                // An exact value match reuses the existing grade. Otherwise a new
                                // grade is added for the file value.
                                var matchedRateLimiting = RateLimitings.FirstOrDefault(x => x.Value == value);
                                if (matchedRateLimiting == null)
                                {
                                    // A zero value gets Index float.MaxValue so it sorts last, and
                                    // gets its name from the resource text. Other values use their
                                    // invariant-culture text as the name.
                                    var newRateLimiting = new RateLimiting()
                                    {
                                        Index = value == 0 ? float.MaxValue : value,
                                        Value = value,
                                        Name = value == 0 ? _resource.GetString(_textZeroSpeed) : value.ToString(CultureInfo.InvariantCulture),
                                        IsValid = false,//不可以删除
                                    };
                                    RateLimitings.Add(newRateLimiting);
                                    // The collection is replaced with a new one sorted by Index,
                                    // so the added grade takes its ordered place in the list.
                                    RateLimitings = new ObservableCollection<RateLimiting>(RateLimitings.OrderBy(x => x.Index).ToList());
                                    SelectedRateLimiting = newRateLimiting;
                                }
                                else
                                {
                                    SelectedRateLimiting = matchedRateLimiting;
                                }
                            }
                        }
                        // The folder of a successfully applied file is stored as the start folder
                        // for the next import.
                        await _parameterSettingService.SetImportFilePathToDB(Path.GetDirectoryName(filePathNow));
                    }
                    else
                    {
                        // If the connection attempt failed, this file is not applied. The loop
                        // still moves on to the next selected file.
                        msg = _textImporttFailed;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a malformed XML file or a missing root node, ends the
                // import with the failure message and is logged.
                msg = _textImporttFailed;
                _logger.LogError($"【ImportCommand】Error：{ex.Message}");
            }

            return msg;
        }
    }
}
