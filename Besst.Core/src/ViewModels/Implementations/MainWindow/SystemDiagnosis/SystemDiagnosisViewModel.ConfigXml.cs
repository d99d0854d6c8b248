/*
 * Builds and maintains this view model's system-diagnosis lists from XML files under the
 * application's base directory: the device list, the diagnosis test items, and per-unit problem
 * lists in the saved or current language. The loaders fill the collections and pick a selected
 * entry. The part and test-item dialogs snapshot SelectedDiagnosisParts when they open, rebuild
 * the shown list from the file filtered by those flags on confirm, and restore the snapshot on
 * cancel. Device versions go to the firmware service to refresh each device's authorization flag,
 * and the diagnosis command toggles IsOnDiagnosis only after SystemDiagnosis returns.
 */
using Avalonia;
using ElneLia;
using Common = ElneLia.Common;
using Besst.Core.Services.Abstractions.FirmWares;
using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.Diagnosis;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.FirmWare;
using Besst.Core.Services.Abstractions.Models.State;
using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using Besst.Events;
using Besst.Extensions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Besst.Core.ViewModels.Implementations.MainWindow.SystemDiagnosis
{
    public partial class SystemDiagnosisViewModel : ViewModelBase, Interfaces.MainWindow.SystemDiagnosis.ISystemDiagnosisViewModel
    {
        /// <summary>
        /// Static, so every instance of this view model shares the one object GetSingleton returns.
        /// </summary>
        private static BSTDevice device = BSTDevice.GetSingleton();

        private static int _checkOnlineSecond = 1;

        /// <summary>
        /// 暂停函数
        /// </summary>
        /// <param name="ms">毫秒</param>
        public static void Delay(int ms)
        {
            // Blocks the calling thread for at least ms milliseconds, sleeping 1 ms per pass; ms
            // of zero or less returns at once. The int subtraction is unchecked by default, so the
            // elapsed time stays right when TickCount wraps past int.MaxValue.
            int start = Environment.TickCount;				//计算开始的毫秒
            while (Environment.TickCount - start < ms)
            {
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Fills AllDeviceBasices from the English device file and chooses SelectedDevice; calling
        /// it again adds no duplicates, because entries are matched by Sort. Any failure, such as a
        /// missing DeviceBasices root (SelectSingleNode then yields null), is logged by message
        /// only and leaves the collections as far as they got.
        /// </summary>
        public void ReadDeviceBasicesXml()
        {
            try
            {
                // The collections are created only when null, so items loaded earlier are kept and
                // the Sort checks below merge into them.
                if (DeviceBasices == null)
                {
                    DeviceBasices = new ObservableCollection<DeviceBasic>();
                }

                if (AllDeviceBasices == null)
                {
                    AllDeviceBasices = new ObservableCollection<DeviceBasic>();
                }

                string xmlPath = AppDomain.CurrentDomain.BaseDirectory + "ConfigFiles/SystemDiagnosis/DeviceBasices-en.xml";

                // A missing file returns quietly, leaving both collections empty or as they were
                // and SelectedDevice unchanged.
                if (!File.Exists(xmlPath)) return;

                var xml = new XmlDocument();

                xml.Load(xmlPath);

                foreach (XmlNode node in xml.SelectSingleNode("DeviceBasices").SelectNodes("Item"))
                {
                    int sort;
                    var e = (XmlElement)node;
                    // TryParse leaves 0 on a missing or non-numeric attribute, so such items all
                    // get Sort 0 and only the first of them survives the Sort check below.
                    int.TryParse(e.GetAttribute("Sort").ToString(), out sort);

                    int no;
                    int.TryParse(e.GetAttribute("No").ToString(), out no);

                    var name = e.GetAttribute("Name").ToString();
                    var imagePath = e.GetAttribute("ImagePath").ToString();
                    var infoImagePath = e.GetAttribute("InfoImagePath").ToString();
                    var union = e.GetAttribute("Union").ToString();

                    DeviceBasic deviceBasic = new DeviceBasic()
                    {
                        Name = name,
                        ImagePath = imagePath,
                        InfoImagePath = infoImagePath,
                        Device = GetDeviceBasiceCommonDevice(union),
                        IsSelected = GetDeviceBasiceIsSelected(union),
                        Union = union,
                        Sort = sort,
                        No = no,
                        SerialNumber = "",
                        HardwareVersion = "",
                        SoftwareVersion = "",
                        DeviceType = "",
                        IOTMAC = "",
                        IOTIMEI = "",
                        BatRMFCC = "",
                        BatHL = "",
                        IsReaded = false,
                        ReadStatus = "",
                        ReadResult = false,
                        DeviceInfoIsReading = false,
                        IsAuth = true,
                        IsIOT = GetDeviceBasiceCommonDevice(union) == Common.DEVICE.DEVICE_IOT ? true : false
                    };
                    // An IOT device starts unselected here even when IsIOTSelected is on.
                    if (deviceBasic.IsIOT)
                    {
                        deviceBasic.IsSelected = false;
                    }

                    // First item with a given Sort wins; a later Item with the same Sort is
                    // dropped, and so is one already loaded by an earlier call.
                    var ins = AllDeviceBasices.FirstOrDefault(x => x.Sort == sort);
                    if (ins == null)
                    {
                        AllDeviceBasices.Add(deviceBasic);
                    }
                }
                // Only AllDeviceBasices is filled above, so these checks look at whatever
                // DeviceBasices already holds. Order of choice: the first selected device shown,
                // else the first device shown, else the first device in the full list; with all
                // three empty SelectedDevice is left as it was.
                if (DeviceBasices.Count(x=>x.IsSelected) > 0)
                {
                    SelectedDevice = DeviceBasices.FirstOrDefault(x => x.IsSelected);
                }
                else if (DeviceBasices.Count>0)
                {
                    SelectedDevice = DeviceBasices.FirstOrDefault();
                }
                else if(AllDeviceBasices.Count()>0)
                {
                    SelectedDevice = AllDeviceBasices.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("【ReadDeviceBasicesXml】Error：" + ex.Message);
            }
        }


        /// <summary>
        /// Maps the Union attribute to a device kind by exact, case-sensitive match: "BAT" gives
        /// DEVICE_BAT, and "bat", an empty string or any other text falls through to
        /// DEVICE_INVAILD.
        /// </summary>
        public Common.DEVICE GetDeviceBasiceCommonDevice(string union)
        {
            var device = unchecked(Common.DEVICE.DEVICE_INVAILD);
            switch (union)
            {
                case "HMI":
                    device = Common.DEVICE.DEVICE_HMI;
                    break;
                case "CTL":
                    device = Common.DEVICE.DEVICE_CTL;
                    break;
                case "BAT":
                    device = Common.DEVICE.DEVICE_BAT;
                    break;
                case "SEN":
                    device = Common.DEVICE.DEVICE_SEN;
                    break;
                case "BIKE":
                    device = Common.DEVICE.FIRMWARE_BIKE;
                    break;
                case "MOTOR":
                    device = Common.DEVICE.FIRMWARE_MOTOR;
                    break;
                case "IOT":
                    device = Common.DEVICE.DEVICE_IOT;
                    break;
            }
            return device;
        }

        /// <summary>
        /// Reads the part flag for a Union code from SelectedDiagnosisParts; "BIKE", "MOTOR" and
        /// any unknown code give false, so such devices are never kept by ChooseDeviceConfirmCmd.
        /// </summary>
        public bool GetDeviceBasiceIsSelected(string union)
        {
            var isSelected = false;
            switch (union)
            {
                case "HMI":
                    isSelected = SelectedDiagnosisParts.IsHMISelected;
                    break;
                case "CTL":
                    isSelected = SelectedDiagnosisParts.IsControlSelected;
                    break;
                case "BAT":
                    isSelected = SelectedDiagnosisParts.IsBatterySelected;
                    break;
                case "SEN":
                    isSelected = SelectedDiagnosisParts.IsSensorSelected;
                    break;
                case "IOT":
                    isSelected = SelectedDiagnosisParts.IsIOTSelected;
                    break;
               
            }
            return isSelected;
        }

        /// <summary>
        /// Loads the test items from the English items file into DiagnosisItems and
        /// AllDiagnosisItems, every item starting selected and not yet read. Errors are logged by
        /// message only.
        /// </summary>
        public void ReadDiagnosisItemsXml()
        {
            try
            {
                if (DiagnosisItems == null)
                {
                    DiagnosisItems = new ObservableCollection<Core.Services.Abstractions.Models.SystemDiagnosis.DiagnosisItem>();
                }
                if (AllDiagnosisItems == null)
                {
                    AllDiagnosisItems = new ObservableCollection<Core.Services.Abstractions.Models.SystemDiagnosis.DiagnosisItem>();
                }

                string xmlPath = AppDomain.CurrentDomain.BaseDirectory + "ConfigFiles/SystemDiagnosis/DiagnosisItems-en.xml";


                if (!File.Exists(xmlPath)) return;

                var xml = new XmlDocument();

                xml.Load(xmlPath);

                foreach (XmlNode node in xml.SelectSingleNode("DiagnosisItems").SelectNodes("Item"))
                {
                    int sort;
                    var e = (XmlElement)node;
                    int.TryParse(e.GetAttribute("Sort").ToString(), out sort);

                    int no;
                    int.TryParse(e.GetAttribute("No").ToString(), out no);

                    var name = e.GetAttribute("Name").ToString();
                    var imagePath = e.GetAttribute("ImagePath").ToString();                
                 
                    Core.Services.Abstractions.Models.SystemDiagnosis.DiagnosisItem diagnosisItem = new Core.Services.Abstractions.Models.SystemDiagnosis.DiagnosisItem()
                    {
                        ImagePath = imagePath,
                        Name = name,
                        IsFail = false,
                        IsNormal = false,
                        IsSelected = true,
                        Sort = sort,
                        No = no,
                        IsReaded=false
                    };

                    // Each collection is deduplicated by Sort on its own, so a repeated call adds
                    // nothing and the first Item with a given Sort wins.
                    var ins = DiagnosisItems.FirstOrDefault(x => x.Sort == sort);
                    if (ins == null)
                    {
                        DiagnosisItems.Add(diagnosisItem);
                    }

                    // When both checks pass, the same DiagnosisItem object goes into both
                    // collections, so a change made through DiagnosisItems also shows in
                    // AllDiagnosisItems.
                    var existingAllItem = AllDiagnosisItems.FirstOrDefault(x => x.Sort == sort);
                    if (existingAllItem == null)
                    {
                        AllDiagnosisItems.Add(diagnosisItem);
                    }

                }
                // Selects the first item in DiagnosisItems, which after a first load is the first
                // Item in file order.
                if (DiagnosisItems.Count>0)
                {
                    SelectedDiagnosisItem = DiagnosisItems.FirstOrDefault();
                }

            }
            catch (Exception ex)
            {
                _logger.LogError("【ReadDiagnosisItemsXml】Error：" + ex.Message);
            }
        }

        /// <summary>
        /// Adds one FirmWareInfo per UnitInfo element to MechanicalDiagnosisInfo.FirmWareInfos,
        /// each holding its Problem children as unchecked items. Nothing is matched or cleared, so
        /// every call appends the whole file again.
        /// </summary>
        public void ReadUnitProblemXml()
        {
            try
            {
                if (MechanicalDiagnosisInfo.FirmWareInfos == null)
                {
                    MechanicalDiagnosisInfo.FirmWareInfos = new ObservableCollection<FirmWareInfo>();
                }

                LanguageStateModel savedLanguage = _localizationService.GetSavedLanguage();
                LanguageModel currentLanguage = _languageManager.CurrentLanguage;

                // A saved language takes priority over the current one; with neither set this
                // throws and the error is logged.
                string languageCode = savedLanguage == null ? currentLanguage.Code : savedLanguage.Code;

                // The file name carries the language code, so "de" reads UnitProblem-de.xml; with
                // no file for that code nothing is loaded.
                string xmlPath = AppDomain.CurrentDomain.BaseDirectory + "ConfigFiles/SystemDiagnosis/UnitProblem-" + languageCode + ".xml";

                if (!File.Exists(xmlPath)) return;


                var xml = new XmlDocument();

                xml.Load(xmlPath);

                foreach (XmlNode node in xml.SelectSingleNode("UnitProblem").SelectNodes("UnitInfo"))
                {
                    var firmWareInfo = new FirmWareInfo();

                    var e = (XmlElement)node;
                    var name = e.GetAttribute("Name").ToString();
                    var union = e.GetAttribute("Union").ToString();
                    var code = e.GetAttribute("Code").ToString();
                    firmWareInfo.Name = name;
                    firmWareInfo.Union = union;
                    firmWareInfo.Code = code;
                    // Device is derived from Union by the same mapping the device list uses, so
                    // problems can be matched to a device kind.
                    firmWareInfo.Device = GetDeviceBasiceCommonDevice(union);
                    if (firmWareInfo.FirmWareProblemItems == null)
                    {
                        firmWareInfo.FirmWareProblemItems = new ObservableCollection<FirmWareProblemItem>();
                    }

                    foreach (XmlNode problemNode in e.ChildNodes)
                    {
                        // Checking the name before the cast means whitespace, comments and other
                        // child nodes never reach the XmlElement cast.
                        if (problemNode.Name == "Problem")
                        {
                            var problemE = (XmlElement)problemNode;
                            var title= problemE.GetAttribute("Title").ToString();
                            var problemCode = problemE.GetAttribute("Code").ToString();
                            FirmWareProblemItem firmWareProblemItem = new FirmWareProblemItem()
                            {
                                Title= title,
                                Code= problemCode,
                                IsChecked=false
                            };                        
                            firmWareInfo.FirmWareProblemItems.Add(firmWareProblemItem);
                        }
                    }


                    MechanicalDiagnosisInfo.FirmWareInfos.Add(firmWareInfo);

                }

            }
            catch (Exception ex)
            {
                _logger.LogError("【ReadUnitProblemXml】Error：" + ex.Message);
            }
        }


        /// <summary>
        /// Guard flag for VerifyProAuths: while it is true, a further call returns at once instead
        /// of starting a second request.
        /// </summary>
        public bool IsVerify { get; set; }

        /// <summary>
        /// Sends each shown device's kind and versions to the firmware service and copies the
        /// returned authorization status back onto the devices. Fire-and-forget: callers cannot
        /// await it, and the flag above keeps runs from overlapping.
        /// </summary>
        public async void VerifyProAuths()
        {
            if (IsVerify)
            {
                return;
            }
            IsVerify = true;
            List<FirmWare> firmWares = new List<FirmWare>();
            // One FirmWare entry per shown device in list order; devices never read still carry
            // the empty version strings set at load.
            for (int i = 0; i < DeviceBasices.Count; i++)
            {
                DeviceBasic deviceBasic = DeviceBasices[i];
                FirmWare firmWare = new FirmWare()
                {
                    Device = deviceBasic.Device,
                    HardwareVersion = deviceBasic.HardwareVersion,
                    SoftwareVersion = deviceBasic.SoftwareVersion
                };

                firmWares.Add(firmWare);
            }
            var result = await _firmWareService.VerifyProAuths(firmWares, 2);
            // When the service reports failure, every IsAuth keeps its previous value.
            if (result.Result)
            {
                List<VerifyProAuthOutput> verifyProAuthOutputs = result.VerifyProAuthOutputs;
                foreach (var deviceBasice in DeviceBasices)
                {
                    // Matches on device kind, taking the first output for it; a device with no
                    // output keeps its IsAuth, and any status other than AUTH sets it to false.
                    var x = verifyProAuthOutputs.FirstOrDefault(x => x.Device == deviceBasice.Device);
                    if (x != null)
                    {
                        deviceBasice.IsAuth = (x.Status == AuthStatus.AUTH) ? true : false;
                    }
                }
            }

            IsVerify = false;
        }

        /// <summary>
        /// Returns a new map from the five internal status texts to labels in the given language;
        /// "ko", null and unknown codes get the English labels. The five _text keys must differ,
        /// since Dictionary.Add throws on a duplicate key.
        /// </summary>
        public Dictionary<string, string> StatusDic(string languageCode)
        {
            Dictionary<string, string> status = new Dictionary<string, string>();
            switch (languageCode)
            {
                case "cs":
                    status.Add(_textReadStatusSuccess, "Úspěšný");
                    status.Add(_textReadStatusNone, "N/A");
                    status.Add(_textReadStatusLost, "Selhal");
                    status.Add(_textNormal, "Normální");
                    status.Add(_textAbnormal, "Abnor.");
                    break;
                case "de":
                    status.Add(_textReadStatusSuccess, "Erfolg");
                    status.Add(_textReadStatusNone, "N/A");
                    status.Add(_textReadStatusLost, "Verlust");
                    status.Add(_textNormal, "Normal");
                    status.Add(_textAbnormal, "Unnormal");
                    break;
                case "it":
                    status.Add(_textReadStatusSuccess, "Riusc.");
                    status.Add(_textReadStatusNone, "N/A");
                    status.Add(_textReadStatusLost, "Perso");
                    status.Add(_textNormal, "Normale");
                    status.Add(_textAbnormal, "Anomalo");
                    break;
                case "ko":
                    status.Add(_textReadStatusSuccess, "Success");
                    status.Add(_textReadStatusNone, "N/A");
                    status.Add(_textReadStatusLost, "Lost");
                    status.Add(_textNormal, "Normal");
                    status.Add(_textAbnormal, "Abnormal");
                    break;
                case "nl":
                    status.Add(_textReadStatusSuccess, "Gelukt");
                    status.Add(_textReadStatusNone, "N/A");
                    status.Add(_textReadStatusLost, "Kwijt");
                    status.Add(_textNormal, "Normaal");
                    status.Add(_textAbnormal, "Ongewoon");
                    break;
                case "zh":
                    status.Add(_textReadStatusSuccess, "成功");
                    status.Add(_textReadStatusNone, "未识别到");
                    status.Add(_textReadStatusLost, "数据缺失");
                    status.Add(_textNormal, "正常");
                    status.Add(_textAbnormal, "非正常");
                    break;
                case "fr":
                    status.Add(_textReadStatusSuccess, "Succès");
                    status.Add(_textReadStatusNone, "N/A");
                    status.Add(_textReadStatusLost, "Perdu");
                    status.Add(_textNormal, "OK");
                    status.Add(_textAbnormal, "Échec");
                    break;
                default:
                    status.Add(_textReadStatusSuccess, "Success");
                    status.Add(_textReadStatusNone, "N/A");
                    status.Add(_textReadStatusLost, "Lost");
                    status.Add(_textNormal, "Normal");
                    status.Add(_textAbnormal, "Abnormal");
                    break;
            }
            return status;
        }

        /// <summary>
        /// 打开选择设备弹窗
        /// </summary>
        /// <returns></returns>
        private async Task ChooseDevice()
        {
            // Snapshot of the part flags, taken before the dialog can change them, so
            // ChooseDeviceCancelCmd can put them back.
            CopySelectedDiagnosisParts = (Core.Services.Abstractions.Models.SystemDiagnosis.DiagnosisParts)SelectedDiagnosisParts.Clone();
            await OpenDialog?.Invoke(this, new Besst.Events.BesstEventArgs<MainDialogModel>(new MainDialogModel()
            {
                Identity = "ChoosePartDialog",
                Model = "SystemDiagnosis"
            })); ;
        }

        /// <summary>
        /// 设备选择确认命令
        /// </summary>
        /// <returns></returns>
        private async Task ChooseDeviceConfirmCmd()
        {
            // Rebuilds the shown device list from the file, keeping only devices whose part flag
            // is on. There is no try/catch, so a malformed file throws to the caller.
            DeviceBasices.Clear();
            string xmlPath = AppDomain.CurrentDomain.BaseDirectory + "ConfigFiles/SystemDiagnosis/DeviceBasices-en.xml";

                // With no file, the list stays empty, the dialog stays open and _isSelfChoose is
                // not set.
                if (!File.Exists(xmlPath)) return;

                var xml = new XmlDocument();

                xml.Load(xmlPath);

                foreach (XmlNode node in xml.SelectSingleNode("DeviceBasices").SelectNodes("Item"))
                {
                    int sort;
                    var e = (XmlElement)node;

                    int no;
                    int.TryParse(e.GetAttribute("No").ToString(), out no);

                    int.TryParse(e.GetAttribute("Sort").ToString(), out sort);
                    var name = e.GetAttribute("Name").ToString();
                    var imagePath = e.GetAttribute("ImagePath").ToString();
                    var infoImagePath = e.GetAttribute("InfoImagePath").ToString();
                    var union = e.GetAttribute("Union").ToString();
                    // Unlike the startup load, IsIOT is not set here, and an IOT device stays
                    // selected when its flag is on.
                    var isSelected = GetDeviceBasiceIsSelected(union);
                    DeviceBasic deviceBasic = new DeviceBasic()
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

                    // A device is added only when its flag is on and its Sort is new, so every
                    // device in the list is selected.
                    var ins = DeviceBasices.FirstOrDefault(x => x.Sort == sort);
                    if (ins == null && isSelected)
                    {
                        DeviceBasices.Add(deviceBasic);
                    }
                }
                // Since each kept device is selected, a non-empty list gives its first device; an
                // empty one falls back to the first entry of AllDeviceBasices.
                if (DeviceBasices.Count(x => x.IsSelected) > 0)
                {
                    SelectedDevice = DeviceBasices.FirstOrDefault(x => x.IsSelected);
                }
                else if (DeviceBasices.Count > 0)
                {
                    SelectedDevice = DeviceBasices.FirstOrDefault();
                }
                else if (AllDeviceBasices.Count()>0)
                {
                    SelectedDevice = AllDeviceBasices.FirstOrDefault();
                }


                // Set only after a completed rebuild, never on cancel or when the file is missing.
                _isSelfChoose = true;
                await CloseDialog?.Invoke(this, new Besst.Events.BesstEventArgs<MainDialogModel>(new MainDialogModel()));
        }

        /// <summary>
        /// 设备选择取消命令
        /// </summary>
        /// <returns></returns>
        private async Task ChooseDeviceCancelCmd()
        {
            // Puts back the flags captured when the dialog opened; the shown device list is not
            // rebuilt.
            SelectedDiagnosisParts = (Core.Services.Abstractions.Models.SystemDiagnosis.DiagnosisParts)CopySelectedDiagnosisParts.Clone();
            await CloseDialog?.Invoke(this, new Besst.Events.BesstEventArgs<MainDialogModel>(new MainDialogModel()));
        }

        /// <summary>
        /// 获取所有设备信息命令函数
        /// </summary>
        /// <returns></returns>
        private async Task ReadAllDeviceBasicInfoCmd()
        {
            await ReadAllDeviceBasicInfo();
        }

        /// <summary>
        /// 获取单独设备信息命令函数
        /// </summary>
        /// <returns></returns>
        private async Task ReadSingleDeviceBasicInfoCmd()
        {
            // Passes the device kind of the current selection.
            await ReadSingleDeviceBasicInfo(_selectedDevice.Device);
        }

        /// <summary>
        /// 打开复选框诊断系统弹窗
        /// </summary>
        /// <returns></returns>
        private async Task DiagnosisProjectSetting()
        {
            // Same snapshot as ChooseDevice, here for the test-item dialog and its cancel.
            CopySelectedDiagnosisParts = (Core.Services.Abstractions.Models.SystemDiagnosis.DiagnosisParts)SelectedDiagnosisParts.Clone();
            await OpenDialog?.Invoke(this, new Besst.Events.BesstEventArgs<MainDialogModel>(new MainDialogModel()
            {
                Identity = "ChooseTestSystemDialog",
                Model = "SystemDiagnosis"
            })); ;
        }


        private async Task DiagnosisProjectSettingConfirm()
        {

            // DeclaredOnly skips properties inherited from a base class, so only the parts model's
            // own properties are read.
            var items = SelectedDiagnosisParts.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            List<bool> list = new List<bool>();
            foreach (PropertyInfo pi in items)
            {
                list.Add((bool)pi.GetValue(SelectedDiagnosisParts, null));
            }

            // Only the flags after the first four properties the parts model declares are kept.
            // They are matched to items by position, so an item with Sort 0 reads the fifth
            // property. This depends on the order reflection returns the properties in, and every
            // declared property must be a bool or the cast above throws.
            var testItemFlags = list.Skip(4).ToArray();

            // Rebuilds DiagnosisItems from the file with only the enabled test items;
            // AllDiagnosisItems is not touched, so it still holds every item.
            DiagnosisItems.Clear();

            string xmlPath = AppDomain.CurrentDomain.BaseDirectory + "ConfigFiles/SystemDiagnosis/DiagnosisItems-en.xml";

            // With no file, DiagnosisItems stays empty and the dialog stays open.
            if (!File.Exists(xmlPath)) return;

            var xml = new XmlDocument();

            xml.Load(xmlPath);

            foreach (XmlNode node in xml.SelectSingleNode("DiagnosisItems").SelectNodes("Item"))
            {
                int sort;
                var e = (XmlElement)node;

                int no;
                int.TryParse(e.GetAttribute("No").ToString(), out no);

                int.TryParse(e.GetAttribute("Sort").ToString(), out sort);
                var name = e.GetAttribute("Name").ToString();
                var imagePath = e.GetAttribute("ImagePath").ToString();

                Core.Services.Abstractions.Models.SystemDiagnosis.DiagnosisItem diagnosisItem = new Core.Services.Abstractions.Models.SystemDiagnosis.DiagnosisItem()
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

                var ins = DiagnosisItems.FirstOrDefault(x => x.Sort == sort);
                // Sort indexes the flag array directly, so every Sort in the file must lie from 0
                // up to the flag count minus one or this throws. Example: with 9 declared
                // properties there are 5 flags, and Sort 2 reads the seventh property.
                if (ins == null && testItemFlags[sort])
                {
                    DiagnosisItems.Add(diagnosisItem);
                }

            }
            if (DiagnosisItems.Count > 0)
            {
                // New item objects are created here, so the selection moves to the first kept
                // item.
                SelectedDiagnosisItem = DiagnosisItems.FirstOrDefault();
            }

            await CloseDialog?.Invoke(this, new Besst.Events.BesstEventArgs<MainDialogModel>(new MainDialogModel()));
        }

        private async Task DiagnosisProjectSettingCancel()
        {
            // Restores the snapshot taken in DiagnosisProjectSetting; the shown test items are
            // left as they are.
            SelectedDiagnosisParts = (Core.Services.Abstractions.Models.SystemDiagnosis.DiagnosisParts)CopySelectedDiagnosisParts.Clone();
            await CloseDialog?.Invoke(this, new Besst.Events.BesstEventArgs<MainDialogModel>(new MainDialogModel()));
        }

        /// <summary>
        /// Starts diagnosis when it is off and stops it when it is on, passing the target state to
        /// SystemDiagnosis.
        /// </summary>
        private async Task SystemDiagnosisCmd()
        {
            if (!IsOnDiagnosis)
            {
                // Before starting, the power-on dialog is shown and awaited, so SystemDiagnosis
                // runs only after it returns.
                await OpenDialog?.Invoke(this, new Besst.Events.BesstEventArgs<MainDialogModel>(new MainDialogModel()
                {
                    Identity = "ShowPowerOnDialog",
                    Model = "SystemDiagnosis",
                    IsNeedClose=true
                })); ;
            }

            if (IsOnDiagnosis)
            {
                // On stop, the live gear, speed, current, cadence and headlight readings of each
                // item are cleared, so a new run does not show stale values.
                DiagnosisItems.ForEach(x =>
                {
                    x.CurrentGear = "";
                    x.CurrentSpeed = "";
                    x.RealTimeCurrent = "";
                    x.RealTimeCurrent = "";
                    x.CurrentCandence = "";
                    x.HeadLightState = false;
                    x.HeadLightCommunicationState = false;
                    x.HeadLightIndicator = false;
                });
            }
            // IsOnDiagnosis flips only after SystemDiagnosis returns, so during the call it still
            // holds the old state.
            await SystemDiagnosis(!IsOnDiagnosis);
            IsOnDiagnosis = !IsOnDiagnosis;
        }

        /// <summary>
        /// Outside diagnosis this does nothing. During diagnosis, the item with the given Sort
        /// becomes the selected item and is marked read, normal and not failed; Sort must match an
        /// item in DiagnosisItems.
        /// </summary>
        private void UnitTestCmd(int sort)
        {
            if (IsOnDiagnosis)
            {
                SelectedDiagnosisItem= DiagnosisItems.FirstOrDefault(x => x.Sort == sort);
                SelectedDiagnosisItem.IsReaded = true;
                SelectedDiagnosisItem.IsNormal = true;
                SelectedDiagnosisItem.IsFail = false;

            }
          
        }
    }
}
