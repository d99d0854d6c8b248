/*
 * Exports the customer parameter lists to an XML file, and raises the progress, success and error
 * dialogs that wrap the export and the speed-limit and assist-power read commands. OnExportCommand
 * returns a message: null when the save dialog is cancelled, empty on success, or failure text
 * when no device is connected or an exception occurs. OnExportCommandResult reads that message and
 * closes the progress dialog before showing the outcome. The file also handles manual
 * wheel-circumference entry, starts and stops CAN notification parsing on tab selection, and keeps
 * ordered lists from crossing when one value changes. The two save-parameter commands select a
 * parameter set, then write snapshotted values back through Min.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using DynamicData;
using Splat;
using Avalonia.Controls;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Threading.Channels;
using Microsoft.Extensions.Logging;
using System.IO;
using ElneLia.Common;
using Avalonia;
using Avalonia.Threading;
using DynamicData.Binding;
using System.Globalization;
using System.Collections.ObjectModel;
using DynamicData.Alias;
using Besst.Avalonia.Interfaces;
using Besst.Core.Services.Abstractions.ParameterSettings;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using Besst.Events;

namespace Besst.Core.ViewModels.Implementations.MainWindow.ParameterSettings
{
    public partial class ParameterSettingViewModel : ViewModelBase, IParameterSettingViewModel
    {
        private async Task<string> OnExportCommand()
        {
            // Makes export the only active operation by deriving the read, write, reset and import
            // flags from the export flag; this method never sets them back.
            ExportCustomerActive = true;
            ReadCustomerActive = !ExportCustomerActive;
            WriteCustomerActive = !ExportCustomerActive;
            ResetCustomerActive = !ExportCustomerActive;
            ImportCustomerActive = !ExportCustomerActive;
            // Stays empty on success and becomes the failure text when the device is not connected
            // or an exception is caught; a cancelled save dialog returns null before msg is used.
            var msg= string.Empty;
            try
            {

                string path = string.Empty;
                // Opens the save dialog in the directory stored in the database if it is not
                // blank; otherwise it uses a "Config" folder under the application base directory,
                // creating that folder first.
                var filePathModel = await _parameterSettingService.GetExportFilePathFromDB();
                if (filePathModel != null && !string.IsNullOrWhiteSpace(filePathModel.Path))
                {
                    path = filePathModel.Path;
                }
                else
                {
                    // Plain concatenation, so this relies on BaseDirectory ending with a directory
                    // separator.
                    path = AppDomain.CurrentDomain.BaseDirectory + "Config";
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                // Restricts the dialog to xml files and appends the xml extension when the user
                // omits it. The default name has a 17-digit timestamp down to the millisecond, so
                // exports in different milliseconds get different names.
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filters = new List<FileDialogFilter>
                {
                    new FileDialogFilter { Extensions = new List<string> { "xml" } }
                };
                saveFileDialog.Directory = path;
                saveFileDialog.DefaultExtension = "xml";
                saveFileDialog.InitialFileName = $"CustomerParamConfig_{DateTime.Now.ToString("yyyyMMddHHmmssfff")}";
                global::Avalonia.Controls.Window window = _mainWindowProvider.GetMainWindow();
                // ShowAsync yields null when the user cancels; returning null then makes
                // OnExportCommandResult do nothing, so no dialog is shown.
                string result = await saveFileDialog.ShowAsync(window);
                if (result == null)
                    return null;

                //打开弹窗
                Observable.Return(Unit.Default)
                 .ObserveOn(RxApp.MainThreadScheduler)
                 .Subscribe(async _ =>
                 {
                     // Posts the progress dialog to the main thread scheduler with an async
                     // lambda, so Subscribe returns at once and the export goes on without waiting
                     // for the dialog to open.
                     await OpenDialog?.Invoke(this,
                         new BesstEventArgs<MainDialogModel>(
                             new MainDialogModel()
                             {
                                 Identity = "InProgress",
                                 Message = _textWait,
                                 Model = "ParameterSetting",
                             }));
                 });


                // 如果没有连接
                if (!IsConnected)
                {
                    // Tries to connect with a 300 timeout; the short delay gives the connection
                    // state time to update before IsConnected is checked again.
                    await _parameterSettingService.ConnectionAsync(true, 300);
                    await Task.Delay(200);
                }


                // If the connection attempt above still leaves the device disconnected, no file is
                // written and the failure text is returned.
                if (IsConnected)
                {
                    // The HardwareVersion attribute on the root element takes its value from the
                    // device's basic info, or is empty when that read returns null.
                    var deviceBasicInfo = await _canReadService.ReadDeviceBasicInfo(DEVICE.UP_TO_US);
                    XmlDocument xmlDocument = new XmlDocument();
                    // 创建XML声明
                    XmlDeclaration xmlDeclaration = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
                    xmlDocument.AppendChild(xmlDeclaration); // 添加到XML文档

                    XmlElement rootElement = xmlDocument.CreateElement("CustomerParamConfig");

                    rootElement.SetAttribute("HardwareVersion", deviceBasicInfo != null ? deviceBasicInfo.HardwareVersinNumber : "");

                    xmlDocument.AppendChild(rootElement);


                    // Copies values from UseAssistPowers into AssistPowers, matching items by
                    // Index. N is the number of visible AssistPowers, and only the first N entries
                    // of UseAssistPowers.Items are used. For example, with 3 of 5 shown,
                    // UseAssistPowers entries 0 to 2 update the items with matching Index. If
                    // UseAssistPowers holds fewer than N items, indexing throws and the catch
                    // below reports failure.
                    var UseAssistPowersList = AssistPowers.ToList();
                    var UseAssistPowersShowCount = AssistPowers != null ? AssistPowers.Count(x => x.IsShow == true) : 0;
                    if (UseAssistPowersShowCount > 0)
                    {
                        UseAssistPowersList.Where(x => x.IsShow == true).ToList();
                        for (int i = 0; i < UseAssistPowersShowCount; i++)
                        {
                            var UseAssistPowersArry = UseAssistPowers.Items.ToArray();
                            var vm = AssistPowers.FirstOrDefault(x => x.Index == UseAssistPowersArry[i].Index);
                            if (vm != null)
                                vm.Value = UseAssistPowersArry[i].Value;
                        }
                    }

                    // Same Index-matched sync for start accelerations: the first N entries of
                    // UseStartAccelerationes, where N is the visible count.
                    var UseStartAccelerationesList = StartAccelerationes.ToList();
                    var UseStartAccelerationesShowCount = StartAccelerationes != null ? StartAccelerationes.Count(x => x.IsShow == true) : 0;
                    if (UseStartAccelerationesShowCount > 0)
                    {
                        UseStartAccelerationesList.Where(x => x.IsShow == true).ToList();
                        for (int i = 0; i < UseStartAccelerationesShowCount; i++)
                        {
                            var UseStartAccelerationesArry = UseStartAccelerationes.Items.ToArray();
                            var vm = StartAccelerationes.FirstOrDefault(x => x.Index == UseStartAccelerationesArry[i].Index);
                            if (vm != null)
                                vm.Value = UseStartAccelerationesArry[i].Value;
                        }
                    }

                    // Same Index-matched sync for assist ratios: the first N entries of
                    // UseAssistRatioes, where N is the visible count.
                    var UseAssistRatioesList = AssistRatioes.ToList();
                    var UseAssistRatioesShowCount = AssistRatioes != null ? AssistRatioes.Count(x => x.IsShow == true) : 0;
                    if (UseAssistRatioesShowCount > 0)
                    {
                        UseAssistRatioesList.Where(x => x.IsShow == true).ToList();
                        for (int i = 0; i < UseAssistRatioesShowCount; i++)
                        {
                            var UseAssistRatioesArry = UseAssistRatioes.Items.ToArray();
                            var vm = AssistRatioes.FirstOrDefault(x => x.Index == UseAssistRatioesArry[i].Index);
                            if (vm != null)
                                vm.Value = UseAssistRatioesArry[i].Value;
                        }
                    }

                    // Writes every item, visible or not. Name uses the 1-based position and Index
                    // the 0-based position in the collection, not the item's own Index property.
                    // For example, the third assist power becomes Name "AssistPower3", Index "2".
                    for (int i = 0; i < AssistPowers.Count; i++)
                    {
                        AssistPower item = AssistPowers[i];
                        XmlElement element = xmlDocument.CreateElement("Item");
                        element.SetAttribute("Name", $"AssistPower{i + 1}");
                        element.SetAttribute("Value", $"{item.Value}");
                        element.SetAttribute("Index", i.ToString());
                        rootElement.AppendChild(element);
                    }

                    // Start accelerations follow the same naming scheme after the assist powers,
                    // so their positions restart at 1 and 0.
                    for (int i = 0; i < StartAccelerationes.Count; i++)
                    {
                        StartAcceleration item = StartAccelerationes[i];
                        XmlElement element = xmlDocument.CreateElement("Item");
                        element.SetAttribute("Name", $"StartAcceleration{i + 1}");
                        element.SetAttribute("Value", $"{item.Value}");
                        element.SetAttribute("Index", i.ToString());
                        rootElement.AppendChild(element);
                    }

                    // Assist ratios follow the same naming scheme after the start accelerations.
                    for (int i = 0; i < AssistRatioes.Count; i++)
                    {
                        AssistRatio item = AssistRatioes[i];
                        XmlElement element = xmlDocument.CreateElement("Item");
                        element.SetAttribute("Name", $"AssistRatio{i + 1}");
                        element.SetAttribute("Value", $"{item.Value}");
                        element.SetAttribute("Index", i.ToString());
                        rootElement.AppendChild(element);
                    }

                        // The ratio upper limit is a single value, written as one item with a
                        // fixed Index of "0".
                        XmlElement element1 = xmlDocument.CreateElement("Item");
                        element1.SetAttribute("Name", $"RatioUpperLimit");
                        element1.SetAttribute("Value", $"{UseRatioUpperLimit}");
                        element1.SetAttribute("Index", "0");
                        rootElement.AppendChild(element1);

                    // Saves to the path the user chose, replacing any file already there. Only
                    // after a successful save is the file's directory stored, so it becomes the
                    // next export's starting directory.
                    xmlDocument.Save(result);

                    await _parameterSettingService.SetExportFilePathToDB(Path.GetDirectoryName(result));
                    msg= "";

                }
                else
                {
                    msg = _textExporttFailed;
                }

            }
            catch (Exception ex)
            {
                msg = _textExporttFailed;
                // Only the exception message is logged; the caller gets the generic failure text.
                _logger.LogError("【ExportCommand】Error：" + ex.Message);

            }
            return msg;
        }
        /// <summary>
        /// A null message means the save dialog was cancelled, and nothing happens. Otherwise the
        /// progress dialog is closed and a success or error dialog opens: an empty message means
        /// success. On error the shown text is always _textExporttFailed, not the message itself.
        /// </summary>
        private async void OnExportCommandResult(string msg)
        {
            if (msg != null)
            {
                await CloseDialog?.Invoke(this,
                        new BesstEventArgs<MainDialogModel>(new MainDialogModel()));

  
                var result= string.IsNullOrEmpty(msg) ? _textExportSuccessfully : _textExporttFailed;
                await OpenDialog?.Invoke(this,
                               new BesstEventArgs<MainDialogModel>(
                                   new MainDialogModel()
                                   {
                                       Identity = string.IsNullOrEmpty(msg)? "SuccessDialog": "ErrorDialog",
                                       Message = result,
                                       IsNeedClose = true,
                                   }));
            }
        }

        #region SpeedLimit

        /// <summary>
        /// Only the start of execution opens the progress dialog; false is ignored because
        /// OnReadSpeedLimitResult closes it.
        /// </summary>
        private async void OnReadSpeedLimitExecute(bool isExecuting)
        {
            if (isExecuting)
            {
                await OpenDialog?.Invoke(this,
                           new BesstEventArgs<MainDialogModel>(
                               new MainDialogModel()
                               {
                                   Identity = "InProgress",
                                   Message = _textWait,
                                   Model = "ParameterSetting",
                               }));
            }
        }

        /// <summary>
        /// Closes the progress dialog, then shows the set-success or set-failure text chosen by the
        /// command's boolean result.
        /// </summary>
        private async void OnReadSpeedLimitResult(bool x)
        {
            bool isSuccess = x;
            await CloseDialog?.Invoke(this,
                        new BesstEventArgs<MainDialogModel>(new MainDialogModel()));

            var result = isSuccess ? _textSetSuccessfully : _textSetFailed;
            await OpenDialog?.Invoke(this,
                           new BesstEventArgs<MainDialogModel>(
                               new MainDialogModel()
                               {
                                   Identity = isSuccess ? "SuccessDialog" : "ErrorDialog",
                                   Message = result,
                                   IsNeedClose = true,
                               }));
        }

        #endregion SpeedLimit

        #region AssistPower

        /// <summary>
        /// Same progress handling as the speed-limit read, for the assist-power read.
        /// </summary>
        private async void OnReadAssistPowerExecute(bool isExecuting)
        {
            if (isExecuting)
            {
                await OpenDialog?.Invoke(this,
                           new BesstEventArgs<MainDialogModel>(
                               new MainDialogModel()
                               {
                                   Identity = "InProgress",
                                   Message = _textWait,
                                   Model = "ParameterSetting",
                               }));
            }
        }

        /// <summary>
        /// Same close-then-report sequence as OnReadSpeedLimitResult, for the assist-power read.
        /// </summary>
        private async void OnReadAssistPowerResult(bool x)
        {
            bool isSuccess = x;
            await CloseDialog?.Invoke(this,
                        new BesstEventArgs<MainDialogModel>(new MainDialogModel()));

            var result = isSuccess ? _textSetSuccessfully : _textSetFailed;
            await OpenDialog?.Invoke(this,
                           new BesstEventArgs<MainDialogModel>(
                               new MainDialogModel()
                               {
                                   Identity = isSuccess ? "SuccessDialog" : "ErrorDialog",
                                   Message = result,
                                   IsNeedClose = true,
                               }));
        }

        #endregion AssistPower

        /// <summary>
        /// Signals cancellation by emitting on _cancel; what actually stops depends on that
        /// subject's subscribers.
        /// </summary>
        private async Task OnCancelCommand()
        {
            _cancel.OnNext(Unit.Default);
        }

        /// <summary>
        /// A null (indeterminate) state is ignored. Checking the box recomputes IsShowTip and
        /// clears validation text. Unchecking it applies the typed value when CheckIsShowTip is
        /// false, then hides the tip.
        /// </summary>
        private async Task OnCheckBoxChanged(bool? isChecked)
        {
            if (isChecked.HasValue)
            {
                if (isChecked.Value)
                {
                    IsShowTip = CheckIsShowTip();
                    HandInputValidation = "";
                }
                else
                {
                    if (!CheckIsShowTip())
                    {
                        // Parsed with the invariant culture, so the decimal separator is always a
                        // dot whatever the system locale.
                        float handInput = float.Parse(HandInput, CultureInfo.InvariantCulture);
                        var circumference = Circumferences.FirstOrDefault(x => x.Value == handInput);
                        if (circumference == null)
                        {
                            // Inserts the new value before the first larger value. For example,
                            // with values 1.5, 2.0, 2.5 and input 2.2, the index is 2, so 2.2 goes
                            // before 2.5. When no larger value exists, IndexOf(null) gives -1,
                            // which clamps to 0 and inserts at the front.
                            int index = Circumferences.IndexOf(Circumferences.FirstOrDefault(x => x.Value > handInput));
                            var newCircumference = new Circumference()
                            {
                                Name = handInput,
                                Value = handInput
                            };
                            Circumferences.Insert(index <= 0 ? 0 : index, newCircumference);
                            SelectedCircumference = newCircumference;
                        }
                        else
                        {
                            SelectedCircumference = circumference;
                        }
                    }
                    IsShowTip = false;

                    HandInputValidation = "";
                }
            }
        }

        /// <summary>
        /// Parsing of CAN notifications runs only while this tab is selected, and stops again when
        /// the tab is unselected.
        /// </summary>
        private async Task OnTabItemSelected()
        {
            _notifyService.StartParseNotityCan();
        }
        private async Task OnTabItemUnselected()
        {
            _notifyService.StopParseNotityCan();
        }

        /// <summary>
        /// Opens the tips dialog with the zero-speed text; unlike the result dialogs, it does not
        /// set IsNeedClose.
        /// </summary>
        private async Task OnExportCommandShowTipDialog()
        {
            await OpenDialog?.Invoke(this,
                       new BesstEventArgs<MainDialogModel>(
                           new MainDialogModel()
                           {
                               Identity = "ShowTipsDialog",
                               Message = _textZeroSpeed,
                               Model = "ParameterSetting",
                           }));
        }

        /// <summary>
        /// Keeps speed limits non-decreasing by Index. When one item changes, items with a higher
        /// Index and a smaller value are raised to the new value, and items with a lower Index and
        /// a larger value are lowered to it. For example, with 10, 20, 30 at indexes 0 to 2,
        /// setting index 1 to 35 raises index 2 to 35.
        /// </summary>
        private void OnReadSpeedLimitValueChanged(PropertyValue<SpeedLimit, int> x)
        {
            foreach (var y in _viewSpeedLimits)
            {
                if ((y.Index > x.Sender.Index) && (y.Value < x.Value) || (y.Index < x.Sender.Index) && (y.Value > x.Value))
                {
                    y.Value = x.Value;
                }
            }
        }

        /// <summary>
        /// Applies the same non-decreasing-by-Index rule to assist powers: an item above with a
        /// lower value, or below with a higher value, takes the changed value.
        /// </summary>
        private void OnReadAssistPowersValueChanged(PropertyValue<AssistPower, int> x)
        {
            foreach (var item in _viewAssistPowers)
            {
                if ((item.Index > x.Sender.Index) && (item.Value < x.Value) || (item.Index < x.Sender.Index) && (item.Value > x.Value))
                {
                    item.Value = x.Value;
                }
            }
        }
        private void OnReadUseRatioUpperLimitValueChanged(PropertyValue<AssistRatio, int> x)
        {
            foreach (var item in _viewAssistRatioes)
            {
            }
        }
        private void OnReadStartAccelerationsValueChanged(PropertyValue<StartAcceleration, int> x)
        {
            foreach (var item in _viewStartAccelerationes)
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread and selects parameter set 1. The three lists are deep-copied
        /// before the 200 ms wait, so the values written back are those present before the set
        /// changed, whatever arrives during the wait. Each item is set to its Min and then to the
        /// saved value, so its value really changes unless the saved value equals Min. The live
        /// lists must hold at least as many items as the snapshots.
        /// </summary>
        private async Task OnSaveFakeParametersCommand()
        {
            await Dispatcher.UIThread.InvokeAsync(async () =>
            {
                SelectedParamNum = 1;
                var oldValue_AssistRatioes = DeepCopy<ObservableCollection<AssistRatio>>.DeepCopyObjectByXml(AssistRatioes);
                var oldValue_StartAccelerationes = DeepCopy<ObservableCollection<StartAcceleration>>.DeepCopyObjectByXml(StartAccelerationes);
                var oldValue_AssistPowers = DeepCopy<ObservableCollection<AssistPower>>.DeepCopyObjectByXml(AssistPowers);
                await Task.Delay(200);
                for (int i = 0; i < oldValue_AssistRatioes.Count; i++)
                {
                    AssistRatioes[i].Value = (int)oldValue_AssistRatioes[i].Min;
                    AssistRatioes[i].Value = oldValue_AssistRatioes[i].Value;
                }

                for (int i = 0; i < oldValue_StartAccelerationes.Count; i++)
                {
                    StartAccelerationes[i].Value = (int)oldValue_StartAccelerationes[i].Min;
                    StartAccelerationes[i].Value = oldValue_StartAccelerationes[i].Value;
                }

                for (int i = 0; i < oldValue_AssistPowers.Count; i++)
                {
                    AssistPowers[i].Value = (int)oldValue_AssistPowers[i].Min;
                    AssistPowers[i].Value = oldValue_AssistPowers[i].Value;
                }
            });
        }

        /// <summary>
        /// Same snapshot, wait and Min-then-restore sequence as OnSaveFakeParametersCommand, for
        /// parameter set 0, covering speed limits and assist powers.
        /// </summary>
        private async Task OnSaveOriginalParametersCommand()
        {
            await Dispatcher.UIThread.InvokeAsync(async () =>
            {
                SelectedParamNum = 0;
                var oldValue_SpeedLimits = DeepCopy<ObservableCollection<SpeedLimit>>.DeepCopyObjectByXml(SpeedLimits);
                var oldValue_AssistPowers = DeepCopy<ObservableCollection<AssistPower>>.DeepCopyObjectByXml(AssistPowers);
                await Task.Delay(200);
                for (int i = 0; i < oldValue_SpeedLimits.Count; i++)
                {
                    SpeedLimits[i].Value = (int)oldValue_SpeedLimits[i].Min;
                    SpeedLimits[i].Value = oldValue_SpeedLimits[i].Value;

                }
                for (int i = 0; i < oldValue_AssistPowers.Count; i++)
                {
                    AssistPowers[i].Value = (int)oldValue_AssistPowers[i].Min;
                    AssistPowers[i].Value = oldValue_AssistPowers[i].Value;
                }
            });

        }


    }
}
