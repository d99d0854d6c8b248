/*
 * Imports and exports parameter values between XML files and this view model's collections, going
 * through device communication. Import lets the user pick XML files, starting in a remembered
 * directory or the application's Config folder. It checks each file's HardwareVersion against the
 * connected device, then copies the Item values into AssistPowers, StartAccelerationes,
 * AssistRatioes and UseRatioUpperLimit. Export first fills hidden speed-limit and assist-power
 * levels by stepping evenly between visible levels, then writes every level and several single
 * settings as Item elements. Both operations return null when the file dialog is cancelled, an
 * empty string on success, or an error text, and the DisPlayInfo methods turn such a string into a
 * success or error dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Xml;
using Avalonia.Controls;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Microsoft.Extensions.Logging;
using ReactiveUI;

namespace Besst.Core.ViewModels.Implementations.MainWindow.ParameterSettings;

public partial class ParameterSettingViewModel
{
    #region Commands

    /// <summary>
    /// Maps an import result to a dialog: null shows nothing, an empty string shows the
    /// import-success text, and any other text is shown as an error. The open dialog is closed
    /// first, so the in-progress dialog is replaced rather than stacked.
    /// </summary>
    private async void DisPlayInfoDialogMessageImport(string msg)
    {
        if (msg != null)
        {
            await CloseDialog?.Invoke(this, new(new MainDialogModel()));
            var showMsg = string.IsNullOrEmpty(msg) ? _textImportSuccessfully : msg;
            await OpenDialog?.Invoke(this, 
                new(new()
                {
                    Identity = string.IsNullOrEmpty(msg) ? "SuccessDialog" : "ErrorDialog",
                    Message = showMsg,
                    IsNeedClose = true
                }));

        }
    }

    /// <summary>
    /// 导入：执行一次
    /// </summary>
    /// <returns></returns>
    private async Task<string> ImportCustomerParamAsync()
    {
        // Marks import as the running operation and read, write, reset and export as inactive;
        // nothing in this method resets these flags before returning.
        ImportCustomerActive = true;
        ReadCustomerActive = !ImportCustomerActive;
        WriteCustomerActive = !ImportCustomerActive;
        ResetCustomerActive = !ImportCustomerActive;
        ExportCustomerActive = !ImportCustomerActive;
        // msg stays empty unless an error path assigns it, and the display methods treat empty as
        // success.
        var msg = string.Empty;
        try
        {
            var defaultPath = string.Empty;
            // This is the directory stored by SetImportFilePathToDB after an earlier successful
            // import.
            var savedPath = await _parameterSettingService.GetImportFilePathFromDB();
            if (savedPath != null && !string.IsNullOrWhiteSpace(savedPath.Path))
            {
                defaultPath = savedPath.Path;
            }
            else
            {
                // Fallback is a Config folder under the application base directory, created if
                // missing so the dialog has an existing directory to open.
                defaultPath = AppDomain.CurrentDomain.BaseDirectory + "Config";
                if (!Directory.Exists(defaultPath))
                    Directory.CreateDirectory(defaultPath);
            }
            var openFileDialog = new OpenFileDialog
            {
                Filters = new()
                {
                    new FileDialogFilter
                    {
                        Extensions = new() { "xml" }
                    }
                },
                Directory = defaultPath
            };
            var window = _mainWindowProvider.GetMainWindow();
            // ShowAsync yields the selected paths, or null when the user cancels.
            var result = await openFileDialog.ShowAsync(window);
            // Returning null instead of an empty string makes the display method show no dialog at
            // all.
            if (result == null)
                return null;///如果为空说明未选中文件
            // The in-progress dialog is opened on the main-thread scheduler and not awaited, so
            // the import carries on while it is shown.
            Observable.Return(Unit.Default).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async (unit) =>
            {
                await OpenDialog?.Invoke(this,
                   new(new()
                   {
                       Identity = "InProgress",
                       Message = _textWait,
                       Model = "ParameterSetting",
                   }));
            });
            // Paths are handled in order; any early return ends the loop, so later files are not
            // imported.
            foreach (var path in result)
            {
                var openPath = path;
                if (!File.Exists(openPath))
                {
                    msg = _textFileNotExist;
                    return msg;
                }
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(openPath);
                // The root element must be CustomerParamConfig; if it is absent xn is null, the
                // attribute access throws, and the catch below reports an import failure.
                var xn = xmlDoc.SelectSingleNode("CustomerParamConfig");
                var hardwareVersion = xn.Attributes["HardwareVersion"] != null ? xn.Attributes["HardwareVersion"].Value : "";
                // A missing or blank HardwareVersion attribute rejects the file before any
                // connection is attempted.
                if (string.IsNullOrWhiteSpace(hardwareVersion))
                {
                    msg = _textNotFoundCtrl;
                    return msg;
                }
                // One connection attempt is made, with true and 300 passed to the service,
                // followed by a 200 ms Thread.Sleep that blocks the calling thread. IsConnected is
                // then checked again.
                if (!IsConnected)
                {
                    await _parameterSettingService.ConnectionAsync(true, 300);
                    System.Threading.Thread.Sleep(200);
                }
                if (IsConnected)
                {
                    var customerInfo = await _canReadService.ReadDeviceBasicInfo(ElneLia.Common.DEVICE.Customer);
                    // The file's version must equal the device's HardwareVersinNumber exactly, as
                    // an ordinal string comparison, or nothing is imported.
                    if (hardwareVersion != customerInfo.HardwareVersinNumber)
                    {
                        msg = _textNotMatch;
                        return msg;
                    }
                    // Names are matched by substring, so one Name containing several keys updates
                    // several collections. A failed TryParse leaves val or idx at 0, so such an
                    // item writes 0 or targets position 0. Convert.ToInt32 on a float rounds half
                    // to even, for example 12.5 gives 12 and 13.5 gives 14.
                    foreach (var item in xn.SelectNodes("Item"))
                    {
                        var child = (XmlElement)item;
                        var name = child.GetAttribute("Name").ToString();//助力模式编号
                        float.TryParse(child.GetAttribute("Value").ToString(), out float val);//助力构数
                        int.TryParse(child.GetAttribute("Index").ToString(), out int idx);//助力模式的编号
                        if (name.Contains("AssistPower") && idx <= 9)
                        {
                            // Index is used as a zero-based position, matching the Index that
                            // export writes.
                            AssistPowers[idx].Value = Convert.ToInt32(val);
                        }
                        if (name.Contains("StartAcceleration") && idx <= 9)
                        {
                            StartAccelerationes[idx].Value = Convert.ToInt32(val);
                        }
                        if (name.Contains("AssistRatio") && idx <= 9)
                        {
                            AssistRatioes[idx].Value = Convert.ToInt32(val);
                        }
                        if (name.Contains("RatioUpperLimit") && idx <= 9)
                        {
                            // RatioUpperLimit sets one scalar; its idx only has to pass the <= 9
                            // check.
                            UseRatioUpperLimit = Convert.ToInt32(val);
                        }
                    }
                    // The directory is remembered only after that file's values were applied.
                    await _parameterSettingService.SetImportFilePathToDB(Path.GetDirectoryName(path));
                }
                else
                {
                    // If the device is still not connected, the failure text is set but the loop
                    // goes on with any remaining path.
                    msg = _textImporttFailed;
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, such as malformed XML, a missing root, an out-of-range index or a
            // service error, becomes the import-failed text, and only the exception message is
            // logged.
            msg = _textImporttFailed;
            _logger.LogError("【ImportCommand】Error：" + ex.Message);
        }
        return msg;
    }

    /// <summary>
    /// Uses the same mapping as DisPlayInfoDialogMessageImport: null shows nothing, empty shows
    /// import success, and other text is shown as an error.
    /// </summary>
    private async void DisPlayInfoDialogMessageImportResult(string msg)
    {
        if (msg != null)
        {
            await CloseDialog?.Invoke(this, new(new MainDialogModel()));
            var showMsg = string.IsNullOrEmpty(msg) ? _textImportSuccessfully : msg;
            await OpenDialog?.Invoke(this,
                new(new()
                {
                    Identity = string.IsNullOrEmpty(msg) ? "SuccessDialog" : "ErrorDialog",
                    Message = showMsg,
                    IsNeedClose = true
                }));
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Unlike the import version, any non-empty msg displays the fixed export-failed text instead
    /// of msg itself. So _textSetFailed returned by ExportParamAsync also appears as an export
    /// failure.
    /// </summary>
    private async void DisPlayInfoDialogMessageExport(string msg)
    {
        if (msg != null)
        {
            await CloseDialog?.Invoke(this, new(new MainDialogModel()));
            var showMsg = string.IsNullOrEmpty(msg) ? _textExportSuccessfully : _textExporttFailed;
            await OpenDialog?.Invoke(this, 
                new(new()
                {
                    Identity = string.IsNullOrEmpty(msg) ? "SuccessDialog" : "ErrorDialog",
                    Message = showMsg,
                    IsNeedClose = true
                }));
        }
    }

    /// <summary>
    /// 导出：执行一次
    /// </summary>
    /// <returns></returns>
    private async Task<string> ExportParamAsync()
    {
        // Marks export as the running operation and read, write, reset and import as inactive.
        ExportActive = true;
        ReadActive = !ExportActive;
        WriteActive = !ExportActive;
        ResetActive = !ExportActive;
        ImportActive = !ExportActive;
        var msg = string.Empty;
        try
        {
            // With hand-entered circumference active and IsShowTip set, export stops before any
            // dialog is opened.
            if (IsHandInput && IsShowTip) return _textSetFailed;
            var defaultPath = string.Empty;
            var savedPath = await _parameterSettingService.GetExportFilePathFromDB();
            if (savedPath != null && !string.IsNullOrWhiteSpace(savedPath.Path))
            {
                defaultPath = savedPath.Path;
            }
            else
            {
                defaultPath = AppDomain.CurrentDomain.BaseDirectory + "Config";
                if (!Directory.Exists(defaultPath))
                    Directory.CreateDirectory(defaultPath);
            }
            var saveFileDialog = new SaveFileDialog
            {
                Filters = new()
                {
                    new FileDialogFilter
                    {
                        Extensions = new() { "xml" }
                    }
                },
                Directory = defaultPath,
                DefaultExtension = "xml",
                InitialFileName = $"ParamConfig_{DateTime.Now:yyyyMMddHHmmssfff}",
            };
            var window = _mainWindowProvider.GetMainWindow();
            var result = await saveFileDialog.ShowAsync(window);
            // result is the single chosen path, or null when the user cancels.
            if (result == null)
                return null;///如果为空说明未选中文件路径
            Observable.Return(Unit.Default).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async (unit) =>
            {
                await OpenDialog?.Invoke(this,
               new(new()
               {
                   Identity = "InProgress",
                   Message = _textWait,
                   Model = "ParameterSetting",
               }));
            });
            // This uses the same retry as import, but the pause is awaited with Task.Delay rather
            // than blocking the thread.
            if (!IsConnected)
            {
                await _parameterSettingService.ConnectionAsync(true, 300);
                await Task.Delay(200);
            }
            if (IsConnected)
            {
                var customerInfo = await _canReadService.ReadDeviceBasicInfo(ElneLia.Common.DEVICE.Customer);
                var xmlDoc = new XmlDocument();
                var node = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xmlDoc.AppendChild(node);
                XmlElement root = xmlDoc.CreateElement("ParamConfig");
                // A null device info is tolerated here and writes an empty HardwareVersion.
                root.SetAttribute("HardwareVersion", customerInfo != null ? customerInfo.HardwareVersinNumber : "");
                xmlDoc.AppendChild(root);

                // Before anything is written, the value of each hidden speed-limit level lying
                // before a visible one is recomputed from its visible neighbours. Levels after the
                // last visible one keep their current values.
                var spList = SpeedLimits.ToList();
                var spLen = SpeedLimits != null ? SpeedLimits.Count(x => x.IsShow == true) : 0;
                if (spLen > 0)
                {
                    var listSpList = spList.Where(x => x.IsShow == true).ToList();
                    // A gap exists when a visible Index is more than one past the previous visible
                    // Index, or more than one past 0 for the first visible item.
                    for (int spInd = 0; spInd < spLen; spInd++)
                    {
                        // Index is treated as 1-based here, since a hidden index hiddenIndex is
                        // written to list position hiddenIndex - 1.
                        var cur = listSpList[spInd].Index;/// 1
                        var curPreInd = spInd == 0 ? 0 : listSpList[spInd - 1].Index;///0
                        if (cur - curPreInd > 1)///得到非当前模式的值
                        {
                            var currentValue = listSpList[spInd].Value;
                            var previousValue = spInd == 0 ? 0 : listSpList[spInd - 1].Value;
                            var step = (currentValue - previousValue) / (cur - curPreInd);
                            int levelOffset = 1;
                            for (int hiddenIndex = curPreInd + 1; hiddenIndex < cur; hiddenIndex++)
                            {
                                // Worked example with hidden indices: visible items at Index 2
                                // (value 10) and Index 5 (value 40). The first gap uses previous
                                // index 0 and value 0, so step = 10/2 = 5 and slot 0 gets 5. The
                                // next gap gets step = (40-10)/3 = 10, so slots 2 and 3 get 20 and
                                // 30.
                                var added = previousValue + levelOffset * step;
                                levelOffset++;
                                // This changes the bound collection itself, so the interpolated
                                // values stay in the view model after export.
                                SpeedLimits[hiddenIndex - 1].Value = added;
                            }
                        }
                    }
                }
                // Assist power uses the same interpolation, but each filled value is capped at
                // that slot's Max. For example, visible Index 1 with value 20 and Index 3 with
                // value 60 give step 20, so the slot for Index 2 gets 40, or 35 if its Max is 35.
                var apList = AssistPowers.ToList();
                var apLen = AssistPowers != null ? AssistPowers.Count(x => x.IsShow == true) : 0;
                if (apLen > 0)
                {
                    var listApList = apList.Where(x => x.IsShow == true).ToList();
                    for (int apInd = 0; apInd < apLen; apInd++)
                    {
                        var cur = listApList[apInd].Index;/// 1
                        var curPreInd = apInd == 0 ? 0 : listApList[apInd - 1].Index;///0
                        if (cur - curPreInd > 1)///得到非当前模式的值
                        {
                            var currentValue = listApList[apInd].Value;
                            var previousValue = apInd == 0 ? 0 : listApList[apInd - 1].Value;
                            var step = (currentValue - previousValue) / (cur - curPreInd);
                            int levelOffset = 1;
                            for (int hiddenIndex = curPreInd + 1; hiddenIndex < cur; hiddenIndex++)
                            {
                                var max = AssistPowers[hiddenIndex - 1].Max;
                                var added = previousValue + levelOffset * step;
                                if (added > max)
                                    added = (int)max;
                                levelOffset++;
                                AssistPowers[hiddenIndex - 1].Value = added;
                            }
                        }
                    }
                }
                // Every speed limit is written, hidden ones included, with a one-based Name and a
                // zero-based Index. The third item becomes SpeedLimit3 with Index 2.
                for (int i = 0; i < SpeedLimits.Count; i++)
                {
                    XmlElement child = xmlDoc.CreateElement("Item");
                    var item = SpeedLimits[i];
                    child.SetAttribute("Name", $"SpeedLimit{i + 1}");
                    child.SetAttribute("Value", item.Value.ToString());
                    child.SetAttribute("Index", $"{i}");
                    root.AppendChild(child);
                }
                // The AssistPower names and zero-based Index here are the form the import loop
                // matches on.
                for (int i = 0; i < AssistPowers.Count; i++)
                {
                    XmlElement child = xmlDoc.CreateElement("Item");
                    var item = AssistPowers[i];
                    child.SetAttribute("Name", $"AssistPower{i + 1}");
                    child.SetAttribute("Value", item.Value.ToString());
                    child.SetAttribute("Index", $"{i}");//为保存客户参数管理的索引
                    root.AppendChild(child);
                }
                // Single-value settings carry Index -999 as a marker not tied to any list
                // position. Where a selection is null, -999 is also written as the Value.
                XmlElement responseA = xmlDoc.CreateElement("Item");
                responseA.SetAttribute("Name", $"StartAcc");
                responseA.SetAttribute("Value", ResponseTime.Value.ToString());
                responseA.SetAttribute("Index", $"-999");
                root.AppendChild(responseA);
                XmlElement startA = xmlDoc.CreateElement("Item");
                startA.SetAttribute("Name", $"StartAngle");
                startA.SetAttribute("Value", StartupAngle.Value.ToString());
                startA.SetAttribute("Index", $"-999");
                root.AppendChild(startA);

                XmlElement wheel = xmlDoc.CreateElement("Item");
                wheel.SetAttribute("Name", $"WheelSize");
                // The wheel item stores the selected size's Inch as its Value and the selection's
                // own Index.
                wheel.SetAttribute("Value", SelectedWheelSize != null ? SelectedWheelSize.Inch.ToString() : "-999");
                wheel.SetAttribute("Index", SelectedWheelSize != null ? SelectedWheelSize.Index.ToString() : "-999");
                root.AppendChild(wheel);
                XmlElement cir = xmlDoc.CreateElement("Item");
                cir.SetAttribute("Name", $"Circumference");
                var circumferenceValue = "-999";
                // The circumference comes from the hand-entered text when hand input is on,
                // otherwise from the selected entry's Name.
                if (IsHandInput)
                {
                    circumferenceValue = HandInput;
                }
                else
                {
                    circumferenceValue = SelectedCircumference != null ? SelectedCircumference.Name.ToString() : "-999";
                }
                cir.SetAttribute("Value", circumferenceValue);
                cir.SetAttribute("Index", "-999");
                root.AppendChild(cir);

                XmlElement rate = xmlDoc.CreateElement("Item");
                rate.SetAttribute("Name", $"RateLimiting");
                rate.SetAttribute("Value", SelectedRateLimiting != null ? SelectedRateLimiting.Value.ToString() : "-999");
                rate.SetAttribute("Index", "-999");
                root.AppendChild(rate);

                // The file is saved to the chosen path, and only then is its directory stored as
                // the next export default.
                xmlDoc.Save(result);
                await _parameterSettingService.SetExportFilePathToDB(Path.GetDirectoryName(result));
            }
            else
            {
                // If the device is still not connected after the retry, no file is written.
                msg = _textExporttFailed;
            }
        }
        catch (Exception ex)
        {
            // Any exception during reading, building or saving becomes the export-failed text, and
            // only its message is logged.
            msg = _textExporttFailed;
            _logger.LogError("【ExportCommand】Error：" + ex.Message);
        }
        return msg;
    }

    #endregion
}
