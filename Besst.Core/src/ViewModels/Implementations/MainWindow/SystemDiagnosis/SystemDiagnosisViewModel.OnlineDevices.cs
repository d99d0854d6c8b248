/*
 * Sets up the system-diagnosis screen, keeps its device list in step with which CAN devices are
 * online, loads the error-code table, and reads basic information from each selected device.
 * InitSystemDiagnosis resets the part selections, loads the XML configuration and error codes,
 * then starts a timer for the online check. UpdateCheckOnline compares the four online flags in
 * NotityService with cached fields; on a change it adds entries cloned from AllDeviceBasices
 * through LoadDeviceBasic or removes them, re-sorts, and picks SelectedDevice on the main thread.
 * It then clears the flags. GetErrorCodeList fills ErrorCodes from the local store and refreshes
 * that store from the cloud or from a bundled JSON file. ReadAllDeviceBasicInfo queries the
 * selected devices one at a time through _canReadService and then starts VerifyProAuths in the
 * background.
 */
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Diagnosis;
using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using Besst.Core.Services.Abstractions.SystemDiagnosis;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using Besst.Events;
using ElneLia;
using ElneLia.Common;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using Avalonia.Threading;
using Splat;

namespace Besst.Core.ViewModels.Implementations.MainWindow.SystemDiagnosis
{
    public partial class SystemDiagnosisViewModel : ViewModelBase, ISystemDiagnosisViewModel
    {
        #region 初始化 
        /// <summary>
        /// Always returns a completed true. GetErrorCodeList is async void and is not awaited, so
        /// error codes may still be loading when this returns.
        /// </summary>
        public Task<bool> InitSystemDiagnosis()
        {
            // A fresh MechanicalDiagnosisInfo on each init, so FirmWareInfos serial numbers
            // written by ReadAllDeviceBasicInfo do not survive a re-init.
            MechanicalDiagnosisInfo = new MechanicalDiagnosisInfo();
            if (SelectedDiagnosisParts == null)
            {
                SelectedDiagnosisParts = new DiagnosisParts();
            }
            // The four parts tied to online devices (HMI, controller, battery, IoT) start
            // unselected; UpdateCheckOnline sets them from the online flags on its first pass. The
            // remaining parts get fixed defaults.
            SelectedDiagnosisParts.IsHMISelected = false;
            SelectedDiagnosisParts.IsControlSelected = false;
            SelectedDiagnosisParts.IsBatterySelected = false;
            SelectedDiagnosisParts.IsSensorSelected = false;
            SelectedDiagnosisParts.IsIOTSelected = false;
            SelectedDiagnosisParts.IsBrakeSelected = true;
            SelectedDiagnosisParts.IsHeadLightSelected = true;
            SelectedDiagnosisParts.IsGearModeSelected = true;
            SelectedDiagnosisParts.IsSpeedSingalSelected = true;
            SelectedDiagnosisParts.IsPedalSensorSelected = false;
            SelectedDiagnosisParts.IsWalkAssistanceSelected = true;
            SelectedDiagnosisParts.IsMotorSelected = true;

            // Fills the device templates that LoadDeviceBasic later copies from AllDeviceBasices,
            // so it must run before the timer starts.
            ReadDeviceBasicesXml();

            //系统诊断面板
            ReadDiagnosisItemsXml();
            // Both XML loads run synchronously here, before the first online check.
            ReadUnitProblemXml();
            GetErrorCodeList();
            // The converter and the gear, cadence and light lists are created only when missing,
            // so a repeated init keeps the existing instances and their contents.
            if (OriginalDataToGearConveter == null)
            {
                OriginalDataToGearConveter = new OriginalDataToGear();
            }
            if (GearList == null)
            {
                GearList = new List<string>();
            }
            if (CadenceList == null)
            {
                CadenceList = new List<float>();
            }
            if (LightList == null)
            {
                LightList = new List<float>();
            }
         
            // The timer fires immediately (due time 0) and then every _checkOnlinePeriod
            // milliseconds; it is created after the lists and error codes above so UpdateCheckOnlineCallBack
            // never sees them null.
            _autoCheckOnlineTimer = new Timer(UpdateCheckOnlineCallBack, null, 0, _checkOnlinePeriod);
          return  Task.FromResult(true);

        }
        #endregion

        #region 自动检查至

        #region 刷新界面
        /// <summary>
        /// Rebuilds the device list only when an online flag differs from the cached _batOnline,
        /// _ctlOnline, _hmiOnline or _iotOnline value, or when refresh is true. Passing refresh
        /// re-applies the part selections and re-picks SelectedDevice even when nothing changed.
        /// Add/remove work runs only for devices whose flag changed.
        /// </summary>
        public void UpdateCheckOnline(bool refresh)
        {
            try
            {
                // Snapshot the four flags once so the comparison and the cached values use the
                // same readings, even though the flags are cleared at the end of this method.
                var isBatOnline = NotityService.BATOnline;
                var isCtlOnline = NotityService.CTLOnline;
                var isHmiOnline = NotityService.HMIOnline;
                var isIotOnline = NotityService.IOTOnline;
              

                bool isBatOnlineChanged = _batOnline != isBatOnline;
                bool isCtlOnlineChanged = _ctlOnline != isCtlOnline;
                bool isHmiOnlineChanged = _hmiOnline != isHmiOnline;
                bool isIotOnlineChanged = _iotOnline != isIotOnline;
                // With refresh and no change, the block still runs, but every is*Changed is false,
                // so no entries are added or removed; only the selections and ordering are
                // refreshed.
                if (isBatOnlineChanged || isCtlOnlineChanged || isHmiOnlineChanged || isIotOnlineChanged || refresh)
                {

                    // Cache the new states before scheduling UI work; the main-thread callback
                    // reads these fields rather than the local snapshots.
                    _batOnline = isBatOnline;
                    _ctlOnline = isCtlOnline;
                    _hmiOnline = isHmiOnline;
                    _iotOnline = isIotOnline;
                    // The empty task only supplies a single notification, which
                    // ObserveOn(RxApp.MainThreadScheduler) delivers on the UI thread so the bound
                    // collections and selections change there.
                    var asy = Task.Run(() =>
                    {

                    }).ToObservable().ObserveOn(RxApp.TaskpoolScheduler);
                    asy.ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(async x =>
                    {
                        // Marks that an online change is being applied; ShowLoading sets it back
                        // to false.
                        NotityService.OnlineChanging = true;
                        // Part selections always mirror the current online state, whether or not
                        // it changed.
                        SelectedDiagnosisParts.IsBatterySelected = _batOnline;
                        SelectedDiagnosisParts.IsControlSelected = _ctlOnline;
                        SelectedDiagnosisParts.IsHMISelected = _hmiOnline;
                        SelectedDiagnosisParts.IsIOTSelected = _iotOnline;
                        if (isBatOnlineChanged)
                        {
                            // When no BAT entry exists and the device went offline, Remove
                            // receives null and removes nothing; Collection<T>.Remove returns
                            // false rather than throwing.
                            var batDeviceBasic = DeviceBasices.FirstOrDefault(l => l.Device == DEVICE.BAT);
                            if (_batOnline)
                            {
                                if (batDeviceBasic != null)
                                {
                                    batDeviceBasic.IsSelected = true;
                                }
                                else
                                {
                                    // No entry yet, so a new one is cloned from the template; if
                                    // AllDeviceBasices has no BAT template, nothing is added.
                                    LoadDeviceBasic(DEVICE.BAT, _batOnline);
                                }
                            }
                            else
                            {
                                DeviceBasices.Remove(batDeviceBasic);
                            }
                        }
                        // The controller, HMI and IoT blocks below follow the same add, reselect
                        // or remove pattern as the battery block.
                        if (isCtlOnlineChanged)
                        {
                            var ctrlDeviceBasic = DeviceBasices.FirstOrDefault(m => m.Device == DEVICE.CTL);
                            if (_ctlOnline)
                            {
                                if (ctrlDeviceBasic != null)
                                {
                                    ctrlDeviceBasic.IsSelected = true;
                                }
                                else
                                {
                                    LoadDeviceBasic(DEVICE.CTL, _ctlOnline);
                                }
                            }
                            else
                            {
                                DeviceBasices.Remove(ctrlDeviceBasic);
                            }
                        }
                        if (isHmiOnlineChanged)
                        {

                            var hmiDeviceBasic = DeviceBasices.FirstOrDefault(s => s.Device == DEVICE.HMI);
                            if (_hmiOnline)
                            {
                                if (hmiDeviceBasic != null)
                                {
                                    hmiDeviceBasic.IsSelected = true;
                                }
                                else
                                {
                                    LoadDeviceBasic(DEVICE.HMI, _hmiOnline);
                                }
                            }
                            else
                            {
                                DeviceBasices.Remove(hmiDeviceBasic);
                            }
                        }
                        if (isIotOnlineChanged)
                        {
                            var iotDeviceBasic = DeviceBasices.FirstOrDefault(t => t.Device == DEVICE.IOT);
                            if (_iotOnline)
                            {
                                if (iotDeviceBasic != null)
                                {
                                    iotDeviceBasic.IsSelected = true;
                                }
                                else
                                {
                                    LoadDeviceBasic(DEVICE.IOT, _iotOnline);
                                }
                            }
                            else
                            {
                                DeviceBasices.Remove(iotDeviceBasic);
                            }
                        }
                        // LoadDeviceBasic appends to the end, so the list is rebuilt in Sort
                        // order. For example, a device with Sort 1 that comes online after one
                        // with Sort 2 moves back to first place. The rebuild creates a new
                        // collection instance rather than reordering in place.
                        DeviceBasices = new ObservableCollection<DeviceBasic>(DeviceBasices.OrderBy(v => v.Sort).ToList());
                        // Selection fallback: the first selected entry; otherwise the first entry;
                        // otherwise the first template from AllDeviceBasices, so a device is still
                        // shown when none is online. If all three are empty, SelectedDevice keeps
                        // its previous value.
                        if (DeviceBasices.Count(a => a.IsSelected) > 0)
                        {
                            SelectedDevice = DeviceBasices.FirstOrDefault(by => by.IsSelected);
                        }
                        else if (DeviceBasices.Count() > 0)
                        {
                            SelectedDevice = DeviceBasices.FirstOrDefault();
                        }
                        else if (AllDeviceBasices.Count() > 0)
                        {
                            SelectedDevice = AllDeviceBasices.FirstOrDefault();
                        }

                    });
                }
                // The flags are cleared after every pass, so on the next pass a device counts as
                // online only if its flag has been set to true again in the meantime.
                NotityService.BATOnline = false;
                NotityService.CTLOnline = false;
                NotityService.HMIOnline = false;
                NotityService.IOTOnline = false;
            }
            catch (Exception ex)
            {
                // Exceptions are caught and not rethrown, so a failed pass does not stop later
                // checks. Because the catch comes before the flag reset, an exception skips that
                // reset.
                string mes = ex.Message;
            }
        }
        /// <summary>
        /// Opens the "InProgress" dialog through OpenDialog; if no handler is attached, the
        /// null-coalescing falls back to Task.CompletedTask and nothing is shown.
        /// </summary>
        public async void ShowLoading()
        {
            // Cleared before the dialog opens; UpdateCheckOnline sets it to true again when it
            // applies a change.
            NotityService.OnlineChanging = false;
            // AutoCloseTime is half a second longer than one check interval. For example, with
            // _checkOnlineSecond = 3 the dialog closes itself after 3.5 seconds, so it outlasts
            // one online check.
            await (OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()
            {
                Identity = "InProgress",
                IsNeedClose = true,
                Message = "Loading",
                AutoCloseTime = _checkOnlineSecond + 0.5,
            })) ?? Task.CompletedTask);
        }
        #endregion

        /// <summary>
        /// Adds a display entry for a device by copying the name, images, Union, Sort and No of its
        /// template in AllDeviceBasices. All read results start blank and IsAuth starts true. The
        /// device is skipped when no template matches.
        /// </summary>
        private void LoadDeviceBasic(DEVICE device, bool isSelected)
        {
            var sourceDeviceBasic = AllDeviceBasices.FirstOrDefault(x => x.Device == device);
            if (sourceDeviceBasic != null)
            {
                var deviceBasic = new DeviceBasic()
                {
                    Name = sourceDeviceBasic.Name,
                    ImagePath = sourceDeviceBasic.ImagePath,
                    InfoImagePath = sourceDeviceBasic.InfoImagePath,
                    Device = device,
                    IsSelected = isSelected,
                    Union = sourceDeviceBasic.Union,
                    Sort = sourceDeviceBasic.Sort,
                    SerialNumber = "",
                    HardwareVersion = "",
                    SoftwareVersion = "",
                    DeviceType = "",
                    IsReaded = false,
                    ReadStatus = "",
                    ReadResult = false,
                    DeviceInfoIsReading = false,
                    No = sourceDeviceBasic.No,
                    IsAuth = true,
                };
                // Appended at the end; UpdateCheckOnline re-sorts by Sort afterwards.
                DeviceBasices.Add(deviceBasic);
            }
        }




        #endregion

        #region 获取故障码
        /// <summary>
        /// Shows the locally stored codes first, then replaces the store with cloud codes when the
        /// cloud answers with Code 0. Otherwise the store is replaced with the bundled
        /// ErrorCode.txt. After each save, ErrorCodes is reloaded from the store and the first code
        /// is selected. Errors are logged, not rethrown.
        /// </summary>
        public async void GetErrorCodeList()
        {
            try
            {
                if (ErrorCodes == null)
                {
                    ErrorCodes = new ObservableCollection<ErrorCode>();
                }

                // A saved language takes priority over the manager's current language; the chosen
                // code selects the language of the cloud error texts.
                var savedLanguage = _localizationService.GetSavedLanguage();
                var mainLanguage = _languageManager.CurrentLanguage;
                var languageCode = savedLanguage == null ? mainLanguage.Code : savedLanguage.Code;

                // This load happens before any network call, so the list is usable even if the
                // cloud request is slow or fails.
                ErrorCodes = await _systemDiagnosisService.GetAllErrorCodeListBySingle();

                if (ErrorCodes.Count > 0)
                {
                    SelectedErrorCode = ErrorCodes[0];
                }

                // A null reply or a nonzero Code sends control to the local-file branch; a Code of
                // 0 with null Data changes nothing further.
                var cloudErrorCodes = await _systemDiagnosisService.GetAllErrorCodeFromCloudBySingle(languageCode);
                if (cloudErrorCodes != null && cloudErrorCodes.Code == 0)
                {
                    if (cloudErrorCodes != null && cloudErrorCodes.Code == 0)
                    {
                        if (cloudErrorCodes.Data != null)
                        {
                            // Copies Data into a List<AllErrorInfo>, the type that
                            // SaveAllCloudErrorCode accepts.
                            List<AllErrorInfo> allCloudErrorInfos = new List<AllErrorInfo>();
                            foreach (var item in cloudErrorCodes.Data)
                            {
                                allCloudErrorInfos.Add(item);
                            }
                            var isSaved = await _systemDiagnosisService.SaveAllCloudErrorCode(allCloudErrorInfos);
                            // The list is reloaded from the store instead of using the cloud data
                            // directly, so what is shown is what was saved.
                            ErrorCodes = await _systemDiagnosisService.GetAllErrorCodeListBySingle();
                            if (ErrorCodes.Count > 0)
                            {
                                SelectedErrorCode = ErrorCodes[0];
                            }
                        }
                    }
                }
                else
                {
                    // Fallback file beside the application, holding the same AllErrorInfo JSON
                    // shape as the cloud data.
                    var errorCodeProjectPath = AppDomain.CurrentDomain.BaseDirectory + @"ConfigFiles/SystemDiagnosis/ErrorCode.txt";
                    // No file means ErrorCodes keeps the local list loaded above.
                    if (!File.Exists(errorCodeProjectPath))
                    {
                        return;
                    }

                    using (var fs = new FileStream(errorCodeProjectPath, FileMode.Open, FileAccess.Read))
                    {
                        // A single Read into a 1 MiB buffer, so at most 1,048,576 bytes of the
                        // file are decoded as UTF-8.
                        byte[] buffer = new byte[1024 * 1024];
                        var count = fs.Read(buffer, 0, buffer.Length);
                        string str = Encoding.UTF8.GetString(buffer, 0, count);
                        // A blank file leaves the store and ErrorCodes unchanged.
                        if (!string.IsNullOrWhiteSpace(str))
                        {
                            var localErrorCodeList = JsonConvert.DeserializeObject<List<AllErrorInfo>>(str);
                            var isSaved = await _systemDiagnosisService.SaveAllCloudErrorCode(localErrorCodeList);
                            ErrorCodes = await _systemDiagnosisService.GetAllErrorCodeListBySingle();
                            if (ErrorCodes.Count > 0)
                            {
                                SelectedErrorCode = ErrorCodes[0];
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the service calls, file access or JSON parsing all end here;
                // ErrorCodes keeps whatever it held last.
                _logger.LogError("【GetErrorCodeList】Error：" + e.Message);
            }

        }
        #endregion

        #region 读取所选设备的基本信息
        /// <summary>
        /// 读取所选设备的基本信息
        /// </summary>
        /// <returns></returns>
        public async Task ReadAllDeviceBasicInfo()
        {
            // Every entry is cleared first, including unselected ones, so stale values from a
            // previous read never remain next to new ones.
            try
            {
                foreach (var deviceBasic in DeviceBasices)
                {
                    deviceBasic.IsReaded = false;
                    deviceBasic.SerialNumber = "";
                    deviceBasic.HardwareVersion = "";
                    deviceBasic.SoftwareVersion = "";
                    deviceBasic.DeviceType = "";
                    deviceBasic.ReadStatus = "";
                    deviceBasic.TotalMileage = "";
                    deviceBasic.IOTIMEI = "";
                    deviceBasic.IOTMAC = "";
                    deviceBasic.BatRMFCC = "";
                    deviceBasic.BatHL = "";
                    deviceBasic.ReadDeviceInfoProgress = 0;

                }
                // The view model's BatRMFCC is cleared here as well; the battery entry later shows
                // whatever value it holds at that point.
                BatRMFCC = "";
                DeviceIsReading = true;
                foreach (var deviceBasic in DeviceBasices)
                {
                    // Devices are read one after another: each await finishes before the next
                    // selected device starts, so CAN requests never overlap within one call.
                    if (deviceBasic.IsSelected)
                    {
                        deviceBasic.DeviceInfoIsReading = true;
                        deviceBasic.IsReaded = true;
                        // A separate token source for each device controls only that device's
                        // simulated progress bar.
                        var tokenSource = new CancellationTokenSource();
                        var ct = tokenSource.Token;
                        // Fakes progress: the bar moves from 0 to 99 in steps of 50 ms, which
                        // takes about 5 seconds, and stops early once the read below finishes and
                        // cancels the token. The task is not awaited.
                        Task.Run(() =>
                        {
                            int all = 100;
                            for (int i = 0; i < all; i++)
                            {
                                // On cancellation the bar jumps to 100 instead of stopping at a
                                // partial value.
                                if (tokenSource.IsCancellationRequested)
                                {
                                    deviceBasic.ReadDeviceInfoProgress = all;
                                    return;
                                }
                                deviceBasic.ReadDeviceInfoProgress = i;
                                Thread.Sleep(50);
                            }

                        }, ct);
                        var deviceBasicInfo = await _canReadService.ReadDeviceBasicInfo(deviceBasic.Device);
                        // ReadResult is true only when all four of serial number, software
                        // version, hardware version and device type came back non-blank.
                        if (string.IsNullOrWhiteSpace(deviceBasicInfo.SerialNumber) || string.IsNullOrWhiteSpace(deviceBasicInfo.SoftwareVersionNumber) || string.IsNullOrWhiteSpace(deviceBasicInfo.HardwareVersinNumber) || string.IsNullOrWhiteSpace(deviceBasicInfo.DeviceType))
                        {
                            deviceBasic.ReadResult = false;
                        }
                        else
                        {
                            deviceBasic.ReadResult = true;
                        }

                        string totalMileage = string.Empty;
                        // Total mileage is queried only for the HMI; other devices keep an empty
                        // string.
                        if (deviceBasic.Device == DEVICE.HMI)
                        {
                            totalMileage = await _canReadService.GetTotalMileageAync();
                        }
                        if (deviceBasic.Device == DEVICE.BAT)
                        {
                            // The " mAh" suffix is added only when the battery's online flag is
                            // currently set and BatRMFCC is non-blank; otherwise the field stays
                            // empty.
                            if (NotityService.BATOnline)
                            {
                                deviceBasic.BatRMFCC = string.IsNullOrWhiteSpace(BatRMFCC) ? "" : BatRMFCC + " mAh";
                            }
                            else
                            {
                                deviceBasic.BatRMFCC = "";
                            }

                            // BatBasicInfo is re-initialised before the battery query, so keys
                            // missing from the Hashtable leave their fields at their initial
                            // values.
                            InitBatBasicInfo();
                            Hashtable result = await _canReadService.GetBatteryInfoAync();
                            if (result.ContainsKey("cycleLife"))
                            {
                                BatBasicInfo.ChargingCyclenumber = result["cycleLife"].ToString();
                            }
                            if (result.ContainsKey("maxChargeInterval"))
                            {
                                BatBasicInfo.MaxUnchargeDinterval = result["maxChargeInterval"].ToString();
                            }
                            if (result.ContainsKey("currentChargeInterval"))
                            {
                                BatBasicInfo.CurrentUnchargeDinterval = result["currentChargeInterval"].ToString();
                            }
                            if (result.ContainsKey("cell1_7"))
                            {
                                // The cell values arrive as int arrays and are stored
                                // comma-joined, e.g. {3301, 3305} becomes "3301,3305".
                                BatBasicInfo.Cell1To7Voltage = string.Join(',', (int[])result["cell1_7"]);
                            }
                            if (result.ContainsKey("cell8_14"))
                            {
                                BatBasicInfo.Cell8To14Voltage = string.Join(',', (int[])result["cell8_14"]);
                            }

                            // The cell count decides how many cell-voltage groups to request; a
                            // count of zero or less skips the high/low calculation, and BatHL
                            // stays empty.
                            var batStrNum = await _canReadService.getBATStrNum();
                            if (batStrNum > 0)
                            {
                                // Each request returns a group of up to four cells. For example,
                                // 14 cells gives Ceiling(14 / 4.0) = 4 requests, numbered "1" to
                                // "4", which yield 16 values.
                                var batStrNumInt = (int)Math.Ceiling(batStrNum / 4.0);
                                var CellVol = "";
                                for (int i = 0; i < batStrNumInt; i++)
                                {
                                    var cellVol = await _canReadService.getCellVol((i + 1).ToString());
                                    CellVol += string.Join(',', cellVol);
                                    // Commas are placed between groups but not after the last, so
                                    // splitting gives one item per value.
                                    if (i != batStrNumInt - 1)
                                    {
                                        CellVol += ",";
                                    }
                                }
                                // The min/max runs only when at least batStrNum values arrived;
                                // the extra values in the last group are then dropped. In the
                                // 14-cell example, 16 values are cut to the first 14.
                                if (CellVol.Split(",").Length >= batStrNum)
                                {
                                    var cellVols = CellVol.Split(",");
                                    cellVols = cellVols.ToList().Skip(0).Take(batStrNum).ToArray();
                                    var min = Convert.ToInt32(cellVols[0]);
                                    var max = Convert.ToInt32(cellVols[0]);
                                    // A single pass tracks both extremes, starting from the first
                                    // cell. For example, 3300, 3310 and 3295 give max 3310 and min
                                    // 3295.
                                    for (int i = 1; i < cellVols.Length; i++)
                                    {
                                        if (Convert.ToInt32(cellVols[i]) < min)
                                        {
                                            min = Convert.ToInt32(cellVols[i]);
                                        }
                                        if (Convert.ToInt32(cellVols[i]) > max)
                                        {
                                            max = Convert.ToInt32(cellVols[i]);
                                        }
                                    }
                                    // Formatted as "max/min", so the example above becomes
                                    // "3310/3295 mV"; the string is never blank here, so the
                                    // suffix is always added.
                                    var CellHL = max.ToString() + "/" + min.ToString();
                                    deviceBasic.BatHL = string.IsNullOrWhiteSpace(CellHL) ? "" : CellHL + " mV";
                                }
                            }
                        }
                        // Stops the progress task; the 100 ms pause lets it see the cancellation
                        // before the bar is set to 100, so its last write does not leave a lower
                        // value behind.
                        tokenSource.Cancel();
                        Thread.Sleep(100);
                        deviceBasic.ReadDeviceInfoProgress = 100;
                        deviceBasic.DeviceInfoIsReading = false;
                        if (deviceBasic.Device == DEVICE.BAT)
                        {
                            // The battery's version fields are copied into BatBasicInfo as well,
                            // so the battery detail panel shows the same values as the list entry.
                            BatBasicInfo.SerialNumber = deviceBasicInfo.SerialNumber;
                            BatBasicInfo.SoftwareVersionNumber = deviceBasicInfo.SoftwareVersionNumber;
                            BatBasicInfo.HardwareVersinNumber = deviceBasicInfo.HardwareVersinNumber;
                            BatBasicInfo.DeviceType = deviceBasicInfo.DeviceType;
                        }
                        deviceBasic.SerialNumber = deviceBasicInfo.SerialNumber;
                        deviceBasic.SoftwareVersion = deviceBasicInfo.SoftwareVersionNumber;
                        deviceBasic.HardwareVersion = deviceBasicInfo.HardwareVersinNumber;
                        deviceBasic.DeviceType = deviceBasicInfo.DeviceType;
                        deviceBasic.TotalMileage = totalMileage;
                        // Counts how many of the four basic fields came back, for the status text:
                        // 0 means none read, 4 means full success, 1 to 3 means partly lost.
                        var count = 0;
                        if (!string.IsNullOrWhiteSpace(deviceBasicInfo.SerialNumber))
                        {
                            count++;
                        }
                        if (!string.IsNullOrWhiteSpace(deviceBasicInfo.SoftwareVersionNumber))
                        {
                            count++;
                        }
                        if (!string.IsNullOrWhiteSpace(deviceBasicInfo.HardwareVersinNumber))
                        {
                            count++;
                        }
                        if (!string.IsNullOrWhiteSpace(deviceBasicInfo.DeviceType))
                        {
                            count++;
                        }
                        if (count == 0)
                        {
                            deviceBasic.ReadStatus = _textReadStatusNone;
                        }
                        else if (count == 4)
                        {
                            deviceBasic.ReadStatus = _textReadStatusSuccess;
                        }
                        else
                        {
                            deviceBasic.ReadStatus = _textReadStatusLost;
                        }

                        // MAC and IMEI are taken only for the IoT device; for other devices these
                        // fields stay blank from the reset above.
                        if (deviceBasic.Device == DEVICE.IOT)
                        {
                            deviceBasic.IOTMAC = deviceBasicInfo.IOTMAC;
                            deviceBasic.IOTIMEI = deviceBasicInfo.IOTIMEI;
                        }

                        if (MechanicalDiagnosisInfo != null && MechanicalDiagnosisInfo.FirmWareInfos != null)
                        {
                            // The first firmware record whose Union matches this device receives
                            // the serial number just read; with no match, nothing is written.
                            var seriesFirmWareInfo = MechanicalDiagnosisInfo.FirmWareInfos.FirstOrDefault(x => x.Union == deviceBasic.Union);
                            if (seriesFirmWareInfo != null)
                            {
                                seriesFirmWareInfo.SeriesNumber = deviceBasicInfo.SerialNumber;
                            }
                        }

                    }
                }
                DeviceIsReading = false;
                // Authorization checks run on a background task after all reads finish and are not
                // awaited, so this method returns before they complete.
                _ = Task.Run(() =>
                {
                    VerifyProAuths();
                });
            }
            catch (Exception E)
            {
                DeviceIsReading = false;
                // The entry being read is released too, so its progress bar does not stay up.
                foreach (var deviceBasic in DeviceBasices) { deviceBasic.DeviceInfoIsReading = false; }
                _logger.LogError("【ReadAllDeviceBasicInfo】发生错误：" + E.Message);
            }
        }

        #endregion
    }
}
