/*
 * Builds an e-bike diagnosis report as a Word document with NPOI and, alongside it, a JSON object
 * for the diagnosis service. The user first picks a save path. Tables for store info, diagnosis
 * time, bike, display, controller, battery, pedal sensor, overall result and system tests are then
 * appended in a fixed order, and a mechanical-diagnosis section is added when findings exist. All
 * of this is read from view-model state: DeviceBasices, DiagnosisItems, BatBasicInfo,
 * MechanicalDiagnosisInfo and LoginState. After the file is written, SaveReport receives the
 * controller serial, a defect string, the JSON and the mechanical info. Only if every step
 * succeeds are the mechanical findings cleared and a success dialog shown; otherwise an error
 * dialog is shown.
 */
using Avalonia.Controls;
using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions.Models.Diagnosis;
using Besst.Core.Services.Abstractions.Models.Dialogs;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.State;
using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using Besst.Core.Services.Abstractions.Models.Users;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using Besst.Events;
using Besst.Extensions;
using ElneLia.Common;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using NPOI.OpenXmlFormats.Wordprocessing;
using NPOI.XWPF.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


namespace Besst.Core.ViewModels.Implementations.MainWindow.SystemDiagnosis
{
    /// <summary>
    /// SystemDiagnosisView 的 ViewModel 类
    /// </summary>
    public partial class SystemDiagnosisViewModel : ViewModelBase, ISystemDiagnosisViewModel
    {

        /// <summary>
        /// 生成诊断报告
        /// </summary>
        public async Task GenerateReport()
        {
            // The timestamp is taken before the dialog opens and includes milliseconds, so
            // repeated exports get distinct default names. The Diagnosis Time row reads the clock
            // again after the user confirms, so the two can differ.
            string createDate = "DIAGNOSIS REPORT " + DateTime.Now.ToString("yyyyMMdd_HHmmssfff");
            
            // The filter offers both doc and docx, DefaultExtension is doc, and the dialog opens
            // on the timestamped name built above.
            SaveFileDialog saveFileDialog = new SaveFileDialog 
            {
                Filters = new List<FileDialogFilter>()
                {
                    new FileDialogFilter { Extensions = new List<string> { "doc", "docx" } }
                },
                DefaultExtension = "doc",
                InitialFileName = createDate
            };
            // The dialog is attached to the window returned by _mainWindowProvider, and ShowAsync
            // suspends the method until the user confirms or cancels.
            var mainWindow = _mainWindowProvider.GetMainWindow();
            var savePath = await saveFileDialog.ShowAsync(mainWindow);
            
            // A cancelled dialog returns null, so nothing is written, sent or cleared.
            if (savePath != null)
            {
                // The try covers everything after the path is chosen: building and writing the
                // file, SaveReport, the reset of the findings and the success dialog.
                try
                {
                    // With a single argument Path.Combine returns that path unchanged, so filePath
                    // is exactly the path the dialog returned.
                    string filePath = Path.Combine(savePath);

                    // FileMode.Create replaces an existing file of that name. The file exists from
                    // this point on, so a failure before document.Write leaves it empty on disk.
                    using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        // A new XWPFDocument starts empty. Every later SetParagraph and
                        // CreateTable call appends to it, so the code order below is the order on
                        // the page.
                        XWPFDocument document = new XWPFDocument();
                        // Position 0 makes the centered title the first paragraph of the document,
                        // above all the tables created afterwards.
                        document.SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.ParagraphInstanceSetting(document, "E-BIKE DIAGNOSIS REPORT", true, 26, "宋体", ParagraphAlignment.CENTER, false), 0);

                        // This JSON object is built alongside the document and handed to
                        // SaveReport. It has device, test and result sections plus four number
                        // lists. The Word tables and these keys are filled separately, so a change
                        // to one does not reach the other.
                        JObject reportDataObj = new JObject();
                        // The three sections must exist before nested writes such as
                        // reportDataObj["device"]["vehicle"]. A missing key returns null from the
                        // JObject indexer, and indexing that null throws.
                        reportDataObj["device"] = new JObject();
                        reportDataObj["test"] = new JObject();
                        reportDataObj["result"] = new JObject();

                        
                        // The connect lists hold device numbers and the test lists hold diagnosis
                        // item numbers. Each pair has one list for the entries shown now and one
                        // for everything supported.
                        JArray connectList = new JArray();
                        JArray testList = new JArray();
                        JArray allConnectList = new JArray();
                        JArray allTestList = new JArray();

                        // Entries are added in collection order. An empty DeviceBasices gives an
                        // empty array, not a missing key.
                        DeviceBasices.Select(x => x.No).ForEach(x => connectList.Add(x));
                        AllDeviceBasices.Select(x => x.No).ForEach(x => allConnectList.Add(x));

                        // testList follows DiagnosisItems, the same collection that drives the
                        // system test table further down, so the JSON and the printed rows list
                        // the same items.
                        DiagnosisItems.Select(x => x.No).ForEach(x => testList.Add(x));
                        AllDiagnosisItems.Select(x => x.No).ForEach(x => allTestList.Add(x));

                        // The four arrays sit at the top level of the JSON, beside the device,
                        // test and result objects rather than inside them.
                        reportDataObj["connectList"] = connectList;
                        reportDataObj["testList"] = testList;
                        reportDataObj["allConnectList"] = allConnectList;
                        reportDataObj["allTestList"] = allTestList;


                        // These layout values are shared by every table below. textPosition24 is
                        // used only in the store table, and the rest use textPosition20.
                        var pLeft = ParagraphAlignment.LEFT;
                        var textPosition24 = 24;
                        var textPosition20 = 20;
                        var fontSize12 = 12;
                        // Every table is given this width. The two-column tables split it as 1700
                        // for labels and 3300 for values.
                        int defaultTableWidth = 5000;
                        ulong defaultFirstColumnWidth = 1700;
                        ulong defaultSecondColumnWidth = 3300;
                        
                        // These defaults are printed when the user is not online, or is online
                        // without an organisation on record.
                        string storeInfoStoreName = "Sample E-Bike Service Co., Ltd.";
                        string storeInfoEmail = "service@store.example";
                        string storeInfoTel = "+00 000-00000000";
                        string storeInfoAddress = "1 Sample Road, Sample District, Sample City";

                        // 关联登录
                        if (LoginState == LoginState.OnLine)
                        {
                            // The user record is fetched only when online. loginUserInfo itself is
                            // dereferenced without a null test, so a null result throws into the
                            // catch.
                            var loginUserInfo = await _loginService.GetUserFormDB();
                            //获取和显示主体
                            if (loginUserInfo.User != null && loginUserInfo.User.Org != null)
                            {
                                // All four org fields overwrite the defaults together, so an org
                                // without an email prints its own empty or null value rather than
                                // the default.
                                OrgInfo orgInfo = loginUserInfo.User.Org;
                                // No field is checked for null here, so a null org name or phone
                                // goes straight into the table cell.
                                storeInfoStoreName = orgInfo.Name;
                                storeInfoEmail = orgInfo.Email;
                                storeInfoTel = orgInfo.Phone;
                                storeInfoAddress = orgInfo.Address;
                            }
                        }


                        //店铺信息
                        XWPFTable Table0 = document.CreateTable(4, 4);
                        // Column widths 1700 + 3 × 1100 add up to the 5000 table width. The
                        // two-column tables use 1700 + 3300 for the same total.
                        Table0.Width = defaultTableWidth;
                        // Column 0 uses the same 1700 width as the label column of the later
                        // tables, so the label edges line up down the page.
                        Table0.SetColumnWidth(0, defaultFirstColumnWidth);
                        Table0.SetColumnWidth(1, 1100);
                        Table0.SetColumnWidth(2, 1100);
                        Table0.SetColumnWidth(3, 1100);
                        // Only the "Store Info" header cell is passed the bold flag and
                        // fontSize12. The other store cells use the helper's shorter overload.
                        Table0.GetRow(0).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table0, "Store Info", pLeft, textPosition24, true, fontSize12));
                        // After columns 1 to 3 are merged, row 0 holds two cells, so GetCell(1)
                        // below is the merged cell. Row 2 has no merge, and its cells 2 and 3 stay
                        // blank.
                        Table0.GetRow(0).MergeCells(1, 3);
                        // The merged header cell gets an empty paragraph, so row 0 shows only the
                        // label.
                        Table0.GetRow(0).GetCell(1).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table0, "", pLeft, textPosition24));

                        // Row 1 holds two label and value pairs side by side: name in columns 0
                        // and 1, email in columns 2 and 3.
                        Table0.GetRow(1).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table0, "Store Name", pLeft, textPosition24));
                        Table0.GetRow(1).GetCell(1).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table0, storeInfoStoreName, pLeft, textPosition24));
                        Table0.GetRow(1).GetCell(2).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table0, "Store Email", pLeft, textPosition24));
                        Table0.GetRow(1).GetCell(3).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table0, storeInfoEmail, pLeft, textPosition24));

                        // Row 2 fills only columns 0 and 1.
                        Table0.GetRow(2).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table0, "Store Tel.", pLeft, textPosition24));
                        Table0.GetRow(2).GetCell(1).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table0, storeInfoTel, pLeft, textPosition24));

                        // Row 3 mirrors row 0: columns 1 to 3 are merged so the address has the
                        // whole width beside its label.
                        Table0.GetRow(3).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table0, "Store Address", pLeft, textPosition24));
                        // The merge must come before GetCell(1) below. Without it, GetCell(1)
                        // would be the narrow second column and cells 2 and 3 would stay empty.
                        Table0.GetRow(3).MergeCells(1, 3);
                        Table0.GetRow(3).GetCell(1).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table0, storeInfoAddress, pLeft, textPosition24));

                        // A single row holds the diagnosis time.
                        var row1 = 1;
                        var coulumn1 = 2;
                        XWPFTable Table1 = document.CreateTable(row1, coulumn1);
                        Table1.Width = defaultTableWidth;
                        Table1.SetColumnWidth(0, defaultFirstColumnWidth);
                        Table1.SetColumnWidth(1, defaultSecondColumnWidth);

                        //文本内容初始化
                        List<string> initTableTextList1 = new List<string>() { "Diagnosis Time" };
                        // The printed time has a colon before the milliseconds, e.g. 2024-01-02
                        // 03:04:05:678. It is read again here, so it can be later than createDate.
                        List<string> initTableContentList1 = new List<string>() { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") };

                        // In each two-column table, column 0 holds the label and column 1 the
                        // value. Only the top-left cell is bold at size 12; the rest are size 10.
                        // The label list and content list must each have as many entries as the
                        // table has rows, or indexing throws.
                        for (int row = 0; row < row1; row++)
                        {
                            // Only this table is given an explicit row height. The later tables
                            // keep the default height.
                            Table1.GetRow(row).GetCTRow().AddNewTrPr().AddNewTrHeight().val = 426;
                            var curText = initTableTextList1[row];
                            var midText = initTableContentList1[row];
                            for (int column = 0; column < coulumn1; column++)
                            {
                                var isBold = (row == 0 && column == 0);
                                var fontSize = (row == 0 && column == 0) ? 12 : 10;
                                var nowText = (column == 0) ? curText : midText;
                                Table1.GetRow(row).GetCell(column).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table1, nowText, pLeft, textPosition20, isBold, fontSize));
                                // Vertical centering is set in Tables 1 to 3 only. From the
                                // controller table on, cells keep the default alignment.
                                Table1.GetRow(row).GetCell(column).GetCTTc().AddNewTcPr().AddNewVAlign().val = ST_VerticalJc.center;
                            }

                        }

                        //==================BIKE
                        var row2 = 2;
                        // Two rows: a bold "Bike Info" header with an empty value, then the Bike
                        // ID.
                        var coulumn2 = 2;
                        XWPFTable Table2 = document.CreateTable(row2, coulumn2);
                        Table2.Width = defaultTableWidth;
                        Table2.SetColumnWidth(0, defaultFirstColumnWidth);
                        Table2.SetColumnWidth(1, defaultSecondColumnWidth);

                        //文本内容初始化
                        List<string> initTableTextList2 = new List<string>() { "Bike Info", "Bike ID" };
                        // BikeIDData is never reassigned, so it stays empty. Its only use is the
                        // JSON "id" key below.
                        string BikeIDData = "";
                        // The bike ID comes only from the "BIKE" firmware entry. Without that
                        // entry the row is blank.
                        var bikeInfo = MechanicalDiagnosisInfo.FirmWareInfos.FirstOrDefault(x => x.Union == "BIKE");
                        // MechanicalDiagnosisInfo and its FirmWareInfos are dereferenced with no
                        // null test, so either being null throws into the catch. A null
                        // SeriesNumber on the BIKE entry passes through as null.
                        var bikeIDData = bikeInfo == null ? "" : bikeInfo.SeriesNumber;
                        List<string> initTableContentList2 = new List<string>()
                        {
                             "",
                             bikeIDData,
                        };

                        // The loop writes label then value for each row. Only cell (0,0) gets bold
                        // at size 12.
                        for (int row = 0; row < row2; row++)
                        {
                            var curText = initTableTextList2[row];
                            var midText = initTableContentList2[row];
                            for (int column = 0; column < coulumn2; column++)
                            {
                                var isBold = (row == 0 && column == 0);
                                var fontSize = (row == 0 && column == 0) ? 12 : 10;
                                var nowText = (column == 0) ? curText : midText;
                                Table2.GetRow(row).GetCell(column).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table2, nowText, pLeft, textPosition20, isBold, fontSize));
                                Table2.GetRow(row).GetCell(column).GetCTTc().AddNewTcPr().AddNewVAlign().val = ST_VerticalJc.center;
                            }
                        }

                        // The vehicle object is added under the device section created at the
                        // start.
                        reportDataObj["device"]["vehicle"] = new JObject();
                        List<string> fieldList1 = new List<string>() { "id", "sn" };
                        // "id" takes BikeIDData, which is always empty, and "sn" takes bikeIDData,
                        // the BIKE entry's serial. The two names differ only in case.
                        List<string> valueList1 = new List<string>() { BikeIDData, bikeIDData };

                        // Keys and values pair by index, so both lists must keep the same length
                        // and order.
                        for (int i = 0; i < fieldList1.Count; i++)
                        {
                            string key = fieldList1[i];
                            string value = valueList1[i];
                            reportDataObj["device"]["vehicle"][key] = value;
                        }

                        // Only DeviceBasices is searched. With no display there, the model,
                        // versions and mileage stay empty.
                        var displayDevice = DeviceBasices.FirstOrDefault(x => x.Device == DEVICE.DISPLAY);
                        //==================Display
                        var row3 = 6;
                        // Six rows: the "Diagnosis HMI" header, then SN, model, two versions and
                        // total mileage.
                        var coulumn3 = 2;
                        XWPFTable Table3 = document.CreateTable(row3, coulumn3);
                        Table3.Width = defaultTableWidth;
                        Table3.SetColumnWidth(0, defaultFirstColumnWidth);
                        Table3.SetColumnWidth(1, defaultSecondColumnWidth);

                        //文本内容初始化
                        List<string> initTableTextList3 = new List<string>()
                        {
                            "Diagnosis HMI",
                            "SN",
                            "Model",
                            "Software Version",
                            "Hardware Version",
                            "Total Mileage(km)",
                        };
                        // The leading empty string is the value for the header row, which keeps
                        // the content index aligned with the label index: six labels, six values.
                        List<string> initTableContentList3 = new List<string>() { "" };

                        // Every value starts empty, so a missing display leaves blank cells rather
                        // than nulls unless a device field is itself null.
                        string hmiSN = "";
                        string hmiDeviceType = "";
                        string hmiSoftwareVersion = "";
                        string hmiHardwareVersion = "";
                        string TotalMileage = "";

                        // Equals is called on Union, so any firmware entry with a null Union
                        // throws here. The BIKE lookup above uses ==, which does not throw.
                        var OnlyHmi = MechanicalDiagnosisInfo.FirmWareInfos.FirstOrDefault(x => x.Union.Equals("HMI"));
                        if (OnlyHmi != null && OnlyHmi.SeriesNumber != null)
                        {
                            // A firmware entry's serial number wins over the serial read from the
                            // connected display whenever it is non-null. When the two match, the
                            // result is the same either way. Only a null entry serial, or no "HMI"
                            // entry, falls back to the read serial. An empty entry serial is taken
                            // as it is. Example: entry "A" and read "B" give "A"; entry null and
                            // read "B" give "B".
                            if (!OnlyHmi.SeriesNumber.Equals(displayDevice?.SerialNumber))
                            {
                                // OnlyHmi is already known to be non-null here, so this always
                                // takes the entry serial.
                                hmiSN = OnlyHmi != null ? OnlyHmi.SeriesNumber : "";
                            }
                            else
                            {
                                // The two serials are equal in this branch, so taking the read
                                // serial gives the same text.
                                hmiSN = displayDevice != null ? displayDevice.SerialNumber : "";
                            }
                        }
                        else
                        {
                            // This path covers no "HMI" entry or an entry whose serial is null.
                            // With no display either, the SN is empty.
                            hmiSN = displayDevice != null ? displayDevice.SerialNumber : "";
                        }

                        // Model, versions and mileage always come from the connected display and
                        // never from the firmware entry.
                        hmiDeviceType = displayDevice != null ? displayDevice.DeviceType : "";
                        hmiSoftwareVersion = displayDevice != null ? displayDevice.SoftwareVersion : "";
                        hmiHardwareVersion = displayDevice != null ? displayDevice.HardwareVersion : "";
                        TotalMileage = displayDevice != null ? displayDevice.TotalMileage : "";

                        // The adds must follow the label order: SN, Model, Software Version,
                        // Hardware Version, Total Mileage.
                        initTableContentList3.Add(hmiSN);
                        initTableContentList3.Add(hmiDeviceType);
                        initTableContentList3.Add(hmiSoftwareVersion);
                        initTableContentList3.Add(hmiHardwareVersion);
                        initTableContentList3.Add(TotalMileage);
                        // row3 is 6 and both lists hold 6 entries, so each label gets its value at
                        // the same index.
                        for (int row = 0; row < row3; row++)
                        {
                            var curText = initTableTextList3[row];
                            var midText = initTableContentList3[row];
                            for (int column = 0; column < coulumn3; column++)
                            {
                                var isBold = (row == 0 && column == 0);
                                var fontSize = (row == 0 && column == 0) ? 12 : 10;
                                var nowText = (column == 0) ? curText : midText;
                                Table3.GetRow(row).GetCell(column).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table3, nowText, pLeft, textPosition20, isBold, fontSize));
                                Table3.GetRow(row).GetCell(column).GetCTTc().AddNewTcPr().AddNewVAlign().val = ST_VerticalJc.center;
                            }
                        }

                        // The hmi object is written under device beside vehicle. TotalMileage is
                        // not among its non-empty values.
                        reportDataObj["device"]["hmi"] = new JObject();
                        List<string> fieldList3 = new List<string>()
                        {
                            "sn", "model", "version", "hardVersion",
                            "speedLimit", "wheelDiameter",
                            "totalMileage", "totalGear",
                            "clientCodeRead", "error", "tip", "note"
                        };
                        // Values pair with fieldList3 by position. Both lists hold 12 entries, and
                        // everything from speedLimit onward is sent empty.
                        List<string> valueList3 = new List<string>() { hmiSN, hmiDeviceType, hmiSoftwareVersion, hmiHardwareVersion, "", "", "", "", "", "", "", "" };

                        // Twelve keys are written, with only the first four carrying display data.
                        for (int i = 0; i < fieldList3.Count; i++)
                        {
                            string key = fieldList3[i];
                            string value = valueList3[i];
                            reportDataObj["device"]["hmi"][key] = value;
                        }

                        // Only the first controller in DeviceBasices is used. Any further
                        // controllers are ignored in both the table and the JSON.
                        var controlerDevice = DeviceBasices.FirstOrDefault(x => x.Device == DEVICE.CONTROLLER);
                        //==================Controller
                        var row4 = 8;
                        var coulumn4 = 2;
                        XWPFTable Table4 = document.CreateTable(row4, coulumn4);
                        Table4.Width = defaultTableWidth;
                        Table4.SetColumnWidth(0, defaultFirstColumnWidth);
                        Table4.SetColumnWidth(1, defaultSecondColumnWidth);

                        //文本内容初始化
                        List<string> initTableTextList4 = new List<string>()
                        {
                            "Diagnosis Controller",
                            "SN",
                            "Model",
                            "Software Version",
                            "Hardware Version",
                            "Speed Limit(km/h)",
                            "Wheel Diameter",
                            "Circumstance"
                        };
                        // The same alignment applies here: the empty entry plus seven values match
                        // the eight labels.
                        List<string> initTableContentList4 = new List<string>() { "" };

                        // Keep these defaults empty: when no controller is found they reach the
                        // table, the JSON and the SaveReport call.
                        string ctlSN = "";
                        string ctlDeviceType = "";
                        string ctlSoftwareVersion = "";
                        string ctlHardwareVersion = "";
                        string SpeedLimit = "";
                        string WheelSize = "";
                        string WheelDiam = "";

                        // The "CTL" lookup has the same null-Union rule as the "HMI" lookup.
                        var OnlyController = MechanicalDiagnosisInfo.FirmWareInfos.FirstOrDefault(x => x.Union.Equals("CTL"));
                        if (OnlyController != null && OnlyController.SeriesNumber != null)
                        {
                            // This uses the same precedence as the display: a non-null "CTL" entry
                            // serial beats the read controller serial, and an empty one yields an
                            // empty SN. The value chosen here is also passed to SaveReport below.
                            if (!OnlyController.SeriesNumber.Equals(controlerDevice?.SerialNumber))
                            {
                                // OnlyController is known to be non-null here, so the entry serial
                                // is taken.
                                ctlSN = OnlyController != null ? OnlyController.SeriesNumber : "";
                            }
                            else
                            {
                                // The serials match here, so either source gives the same text.
                                ctlSN = controlerDevice != null ? controlerDevice.SerialNumber : "";
                            }
                        }
                        else
                        {
                            // With no usable "CTL" serial and no controller, ctlSN is empty, and
                            // SaveReport is then called with an empty serial.
                            ctlSN = controlerDevice != null ? controlerDevice.SerialNumber : "";
                        }

                        ctlDeviceType = controlerDevice != null ? controlerDevice.DeviceType : "";
                        ctlSoftwareVersion = controlerDevice != null ? controlerDevice.SoftwareVersion : "";
                        ctlHardwareVersion = controlerDevice != null ? controlerDevice.HardwareVersion : "";
                        // SpeedLimit starts as the raw controller text and is replaced by its
                        // converted form below before anything reads it.
                        SpeedLimit = controlerDevice != null ? controlerDevice.SpeedLimit : "";
                        // WheelSize and WheelDiam are copied unchanged, with no conversion like
                        // the one applied to the speed limit.
                        WheelSize = controlerDevice != null ? controlerDevice.WheelSize : "";
                        WheelDiam = controlerDevice != null ? controlerDevice.WheelDiam : "";

                        initTableContentList4.Add(ctlSN);
                        initTableContentList4.Add(ctlDeviceType);
                        initTableContentList4.Add(ctlSoftwareVersion);
                        initTableContentList4.Add(ctlHardwareVersion);
                        // A null, empty or whitespace SpeedLimit skips parsing and is printed and
                        // sent as it is.
                        if (!string.IsNullOrWhiteSpace(SpeedLimit))
                        {
                            float tempSpeedValue = 0;
                            // float.TryParse uses the current culture here. A value written with a
                            // different decimal separator can fail to parse, and the raw text is
                            // then kept.
                            float.TryParse(SpeedLimit, out tempSpeedValue);

                            // Readings at or above 65280 print "No speed limit". Positive readings
                            // below that are divided by 100, so "2500" becomes "25". A reading of
                            // zero, a negative reading, or text that does not parse is kept as the
                            // original string, because TryParse leaves 0 and neither branch runs.
                            if (tempSpeedValue >= 65280)
                            {
                                SpeedLimit = "No speed limit";
                            }
                            else if (tempSpeedValue > 0)
                            {
                                // The quotient is formatted with the current culture, e.g. "2550"
                                // becomes 25.5, which prints as "25.5" or "25,5" depending on that
                                // culture.
                                SpeedLimit = (tempSpeedValue / 100).ToString();
                            }
                        }
                        // SpeedLimit fills the "Speed Limit(km/h)" row with its converted text, so
                        // the table and the JSON show the same value.
                        initTableContentList4.Add(SpeedLimit);
                        // WheelDiam fills the "Wheel Diameter" row and WheelSize fills the
                        // "Circumstance" row. The JSON pairs them the same way, under
                        // wheelDiameter and circumference.
                        initTableContentList4.Add(WheelDiam);
                        initTableContentList4.Add(WheelSize);
                        // row4 is 8 and both lists hold 8 entries at this point.
                        for (int row = 0; row < row4; row++)
                        {
                            var curText = initTableTextList4[row];
                            var midText = initTableContentList4[row];
                            for (int column = 0; column < coulumn4; column++)
                            {
                                var isBold = (row == 0 && column == 0);
                                var fontSize = (row == 0 && column == 0) ? 12 : 10;
                                var nowText = (column == 0) ? curText : midText;
                                Table4.GetRow(row).GetCell(column).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table4, nowText, pLeft, textPosition20, isBold, fontSize));
                            }
                        }

                        // The controller object follows hmi under device.
                        reportDataObj["device"]["controller"] = new JObject();
                        List<string> fieldList4 = new List<string>()
                        {
                            "sn", "model", "version", "hardVersion", "manufacturer", "nmlVolt", "maxCurrent", "error", "tip",
                            "speedLimit", "wheelDiameter", "circumference", "note"
                        };
                        // SpeedLimit here is the converted text from above, so the JSON carries
                        // "25" or "No speed limit" rather than the raw reading. Values pair with
                        // fieldList4 only by position. Both lists hold 13 entries and must keep
                        // the same order.
                        List<string> valueList4 = new List<string>() { ctlSN, ctlDeviceType, ctlSoftwareVersion, ctlHardwareVersion, "", "", "", "", "", SpeedLimit, WheelDiam, WheelSize, "" };

                        // Thirteen keys are written. manufacturer, nmlVolt, maxCurrent, error, tip
                        // and note are always empty.
                        for (int i = 0; i < fieldList4.Count; i++)
                        {
                            string key = fieldList4[i];
                            string value = valueList4[i];
                            reportDataObj["device"]["controller"][key] = value;
                        }

                        // The battery device supplies only the SN and versions. The readings come
                        // from BatBasicInfo.
                        var batteryDevice = DeviceBasices.FirstOrDefault(x => x.Device == DEVICE.BATTERY);
                        //==================Battery
                        var row5 = 17;
                        var coulumn5 = 2;
                        // Seventeen rows: the header, four identity rows and twelve readings.
                        XWPFTable Table5 = document.CreateTable(row5, coulumn5);
                        Table5.Width = defaultTableWidth;
                        Table5.SetColumnWidth(0, defaultFirstColumnWidth);
                        Table5.SetColumnWidth(1, defaultSecondColumnWidth);

                        //文本内容初始化
                        List<string> initTableTextList5 = new List<string>()
                        {
                            "Diagnosis Battery",
                            "SN",
                            "Model",
                            "Software Version",
                            "Hardware Version",
                            "ASOC(%)",
                            "RSOC(%)",
                            "Battery Voltage(mV)",
                            "Remaining capacity(mAh)",
                            "Full Charge Capacity(mAh)",
                            "Temperature(℃)",
                            "Current(mA)",
                            "Cell 1-7 Voltage(mV)",
                            "Cell 8-14 Voltage(mV)",
                            "Charging cycle number",
                            "Current uncharged interval(day)",
                            "Max. uncharged interval(day)",
                        };
                        // The empty header entry plus sixteen values match the seventeen labels.
                        List<string> initTableContentList5 = new List<string>() { "" };

                        // 数值
                        string batSN = "";
                        // All sixteen values start empty so that any that stay unset print as
                        // blank cells.
                        string batDeviceType = "";
                        string batSoftwareVersion = "";
                        string batHardwareVersion = "";
                        string Asoc = "";
                        string Rsoc = "";
                        string BatteryVoltage = "";
                        string RemainingCapacity = "";
                        string FullChargeCapacity = "";
                        string Temperature = "";
                        string BatCurrent = "";
                        string Cell1To7Voltage = "";
                        string Cell8To14Voltage = "";
                        string ChargingCyclenumber = "";
                        string CurrentUnchargeDinterval = "";
                        string MaxUnchargeDinterval = "";

                        // "BAT" is matched with Equals, so the null-Union rule above applies here
                        // too.
                        var OnlyBatter = MechanicalDiagnosisInfo.FirmWareInfos.FirstOrDefault(x => x.Union.Equals("BAT"));
                        if (OnlyBatter != null && OnlyBatter.SeriesNumber != null)
                        {
                            // This uses the same precedence for the battery, keyed by the "BAT"
                            // entry.
                            if (!OnlyBatter.SeriesNumber.Equals(batteryDevice?.SerialNumber))
                            {
                                // OnlyBatter is non-null in this branch, so the entry serial is
                                // taken.
                                batSN = OnlyBatter != null ? OnlyBatter.SeriesNumber : "";
                            }
                            else
                            {
                                // Equal serials give the same result from either source.
                                batSN = batteryDevice != null ? batteryDevice.SerialNumber : "";
                            }
                        }
                        else
                        {
                            // Without a usable "BAT" serial the read battery serial is used, or
                            // empty when no battery is found.
                            batSN = batteryDevice != null ? batteryDevice.SerialNumber : "";
                        }

                        // These three values depend on batteryDevice only, so they are empty when
                        // no battery is in DeviceBasices even if BatBasicInfo is set.
                        batDeviceType = batteryDevice != null ? batteryDevice.DeviceType : "";
                        batSoftwareVersion = batteryDevice != null ? batteryDevice.SoftwareVersion : "";
                        batHardwareVersion = batteryDevice != null ? batteryDevice.HardwareVersion : "";
                        // Battery readings come from BatBasicInfo, whether or not a battery device
                        // was found. So they can be filled in while the SN and versions are empty.
                        Asoc = BatBasicInfo != null ? BatBasicInfo.Asoc : "";
                        Rsoc = BatBasicInfo != null ? BatBasicInfo.Rsoc : "";
                        BatteryVoltage = BatBasicInfo != null ? BatBasicInfo.BatteryVoltage : "";
                        RemainingCapacity = BatBasicInfo != null ? BatBasicInfo.RemainingCapacity : "";
                        FullChargeCapacity = BatBasicInfo != null ? BatBasicInfo.FullChargeCapacity : "";
                        Temperature = BatBasicInfo != null ? BatBasicInfo.Temperature : "";
                        BatCurrent = BatBasicInfo != null ? BatBasicInfo.BatCurrent : "";
                        Cell1To7Voltage = BatBasicInfo != null ? BatBasicInfo.Cell1To7Voltage : "";
                        Cell8To14Voltage = BatBasicInfo != null ? BatBasicInfo.Cell8To14Voltage : "";
                        ChargingCyclenumber = BatBasicInfo != null ? BatBasicInfo.ChargingCyclenumber : "";
                        CurrentUnchargeDinterval = BatBasicInfo != null ? BatBasicInfo.CurrentUnchargeDinterval : "";
                        MaxUnchargeDinterval = BatBasicInfo != null ? BatBasicInfo.MaxUnchargeDinterval : "";

                        // The sixteen adds follow the label order from SN down to the maximum
                        // uncharged interval. Moving one shifts every value below it.
                        initTableContentList5.Add(batSN);
                        initTableContentList5.Add(batDeviceType);
                        initTableContentList5.Add(batSoftwareVersion);
                        initTableContentList5.Add(batHardwareVersion);
                        initTableContentList5.Add(Asoc);
                        initTableContentList5.Add(Rsoc);
                        initTableContentList5.Add(BatteryVoltage);
                        initTableContentList5.Add(RemainingCapacity);
                        initTableContentList5.Add(FullChargeCapacity);
                        initTableContentList5.Add(Temperature);
                        initTableContentList5.Add(BatCurrent);
                        initTableContentList5.Add(Cell1To7Voltage);
                        initTableContentList5.Add(Cell8To14Voltage);
                        initTableContentList5.Add(ChargingCyclenumber);
                        initTableContentList5.Add(CurrentUnchargeDinterval);
                        initTableContentList5.Add(MaxUnchargeDinterval);
                        // row5 is 17 and the content list holds the empty header entry plus
                        // sixteen values.
                        for (int row = 0; row < row5; row++)
                        {
                            var curText = initTableTextList5[row];
                            var midText = initTableContentList5[row];
                            for (int column = 0; column < coulumn5; column++)
                            {
                                var isBold = (row == 0 && column == 0);
                                var fontSize = (row == 0 && column == 0) ? 12 : 10;
                                var nowText = (column == 0) ? curText : midText;
                                Table5.GetRow(row).GetCell(column).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table5, nowText, pLeft, textPosition20, isBold, fontSize));
                            }
                        }

                        // The battery object keys do not copy the table labels. For example,
                        // ChargingCyclenumber is sent as loopTime and CurrentUnchargeDinterval as
                        // lastCharge.
                        reportDataObj["device"]["battery"] = new JObject();
                        List<string> fieldList5 = new List<string>()
                        {
                            "sn", "model", "version", "hardVersion",
                            "soc", "soh",
                            "packChargerCapacity", "fullChargerCapacity", "leftCapacity",
                            "temperature",
                            "current", "loopTime", "cell1to7", "cell8to14", "lastCharge", "maxChargeInterval",
                            "error", "packVoltage", "tip", "note"
                        };
                        // Values pair with fieldList5 by position only. The key a reading lands
                        // under is set by its slot in this list, not by its name. Both lists hold
                        // 20 entries.
                        List<string> valueList5 = new List<string>()
                        {
                            batSN, batDeviceType, batSoftwareVersion, batHardwareVersion,
                            Asoc, Rsoc,
                            "", FullChargeCapacity, RemainingCapacity,
                            Temperature,
                            BatCurrent, ChargingCyclenumber, Cell1To7Voltage, Cell8To14Voltage, CurrentUnchargeDinterval, MaxUnchargeDinterval,
                            "", BatteryVoltage, "", ""
                        };

                        // Twenty keys are written. packChargerCapacity, error, tip and note are
                        // always empty.
                        for (int i = 0; i < fieldList5.Count; i++)
                        {
                            string key = fieldList5[i];
                            string value = valueList5[i];
                            reportDataObj["device"]["battery"][key] = value;
                        }

                        //MOTOR
                        reportDataObj["device"]["motor"] = new JObject();
                        // The motor object has nine keys, and all of them are empty.
                        List<string> fieldList6 = new List<string>()
                        {
                            "sn", "model", "power", "voltage", "wheelSize", "rpm", "error", "tip", "note"
                        };
                        // The motor and rpm sensor objects are always sent with every key empty,
                        // and no table is printed for either.
                        List<string> valueList6 = new List<string>() { "", "", "", "", "", "", "", "", "" };

                        // The loop writes the empty motor values so the key set is always present
                        // in the JSON.
                        for (int i = 0; i < fieldList6.Count; i++)
                        {
                            string key = fieldList6[i];
                            string value = valueList6[i];
                            reportDataObj["device"]["motor"][key] = value;
                        }

                        // The pedal sensor is found the same way as the other parts: the first
                        // DEVICE.PEDAL entry in DeviceBasices.
                        var pedalDevice = DeviceBasices.FirstOrDefault(x => x.Device == DEVICE.PEDAL);
                        //==================PedalSensor
                        var row6 = 5;
                        var coulumn6 = 2;
                        // This table is named Table7 but is the sixth device table created. Its
                        // size comes from row6 and coulumn6.
                        XWPFTable Table7 = document.CreateTable(row6, coulumn6);
                        Table7.Width = defaultTableWidth;
                        Table7.SetColumnWidth(0, defaultFirstColumnWidth);
                        Table7.SetColumnWidth(1, defaultSecondColumnWidth);

                        //文本内容初始化
                        List<string> initTableTextList7 = new List<string>() { "Diagnosis Pedal Sensor", "SN", "Model", "Software Version", "Hardware Version" };
                        // The empty header entry plus four values match the five labels.
                        List<string> initTableContentList7 = new List<string>() { "" };

                        // The four values start empty and stay empty when no pedal sensor is
                        // connected.
                        string pedalSN = "";
                        string pedalDeviceType = "";
                        string pedalSoftwareVersion = "";
                        string pedalHardwareVersion = "";

                        // The pedal sensor's firmware entry is keyed "SEN" and matched with Equals
                        // like the others.
                        var OnlyPedal = MechanicalDiagnosisInfo.FirmWareInfos.FirstOrDefault(x => x.Union.Equals("SEN"));
                        if (OnlyPedal != null && OnlyPedal.SeriesNumber != null)
                        {
                            // This uses the same precedence for the pedal sensor, keyed by the
                            // "SEN" entry.
                            if (!OnlyPedal.SeriesNumber.Equals(pedalDevice?.SerialNumber))
                            {
                                // OnlyPedal is non-null in this branch, so its serial is taken.
                                pedalSN = OnlyPedal != null ? OnlyPedal.SeriesNumber : "";
                            }
                            else
                            {
                                // The serials are equal here.
                                pedalSN = pedalDevice != null ? pedalDevice.SerialNumber : "";
                            }
                        }
                        else
                        {
                            // The fallback is the read serial, or empty when no pedal device
                            // exists.
                            pedalSN = pedalDevice != null ? pedalDevice.SerialNumber : "";
                        }

                        // Model and versions come only from the connected pedal device.
                        pedalDeviceType = pedalDevice != null ? pedalDevice.DeviceType : "";
                        pedalSoftwareVersion = pedalDevice != null ? pedalDevice.SoftwareVersion : "";
                        pedalHardwareVersion = pedalDevice != null ? pedalDevice.HardwareVersion : "";

                        // The order matches the labels: SN, Model, Software Version, Hardware
                        // Version.
                        initTableContentList7.Add(pedalSN);
                        initTableContentList7.Add(pedalDeviceType);
                        initTableContentList7.Add(pedalSoftwareVersion);
                        initTableContentList7.Add(pedalHardwareVersion);

                        // row6 is 5, matching five labels and five content entries.
                        for (int row = 0; row < row6; row++)
                        {
                            var curText = initTableTextList7[row];
                            var midText = initTableContentList7[row];
                            for (int column = 0; column < coulumn6; column++)
                            {
                                var isBold = (row == 0 && column == 0);
                                var fontSize = (row == 0 && column == 0) ? 12 : 10;
                                var nowText = (column == 0) ? curText : midText;
                                Table7.GetRow(row).GetCell(column).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table7, nowText, pLeft, textPosition20, isBold, fontSize));
                            }
                        }

                        reportDataObj["device"]["pedalSensor"] = new JObject();
                        // The pedal model goes under "name" here, not "model" as in the other part
                        // objects.
                        List<string> fieldList7 = new List<string>() { "sn", "name", "version", "hardVersion", "error", "tip", "note" };
                        List<string> valueList7 = new List<string>() { pedalSN, pedalDeviceType, pedalSoftwareVersion, pedalHardwareVersion, "", "", "" };

                        // Seven keys are written. error, tip and note are always empty.
                        for (int i = 0; i < fieldList7.Count; i++)
                        {
                            string key = fieldList7[i];
                            string value = valueList7[i];
                            reportDataObj["device"]["pedalSensor"][key] = value;
                        }

                        // rpmSensor has five keys and no data source, so every value is empty.
                        reportDataObj["device"]["rpmSensor"] = new JObject();
                        List<string> fieldList8 = new List<string>() { "sn", "name", "version", "hardVersion", "error" };
                        List<string> valueList8 = new List<string>() { "", "", "", "", "" };

                        // The loop writes the five empty rpm sensor values.
                        for (int i = 0; i < fieldList8.Count; i++)
                        {
                            string key = fieldList8[i];
                            string value = valueList8[i];
                            reportDataObj["device"]["rpmSensor"][key] = value;
                        }


                        //==================DiagnosisResult
                        var result_row = 5;
                        var result_coulumn = 2;
                        // Five rows: the header, then one status row each for display, controller,
                        // battery and pedal sensor.
                        XWPFTable ResultTable = document.CreateTable(result_row, result_coulumn);
                        ResultTable.Width = defaultTableWidth;
                        ResultTable.SetColumnWidth(0, defaultFirstColumnWidth);
                        ResultTable.SetColumnWidth(1, defaultSecondColumnWidth);

                        //文本内容初始化
                        List<string> result_initTableTextList = new List<string>() { "Diagnosis Result", "Display", "Controller", "Battery", "PedalSensor" };
                        // The content list starts empty. Its first Add below is the header's empty
                        // value, which keeps the indexes aligned with the five labels.
                        List<string> result_initTableContentList = new List<string>();

                        // These flags are false when the part is missing or not read. They feed
                        // the OK and Fail fields of the result JSON.
                        var isDiagnosisReaded_Display = (displayDevice != null && displayDevice.IsReaded);
                        var isDiagnosisReaded_CTL = (controlerDevice != null && controlerDevice.IsReaded);
                        var isDiagnosisReaded_Battery = (batteryDevice != null && batteryDevice.IsReaded);
                        var isDiagnosisReaded_Pedal = (pedalDevice != null && pedalDevice.IsReaded);

                        // Controller 如果真实连接过controller 则 ControllerOK 为真。
                        var languageBuffer = _localizationService.GetSavedLanguage();
                        // languageCode is dereferenced only when no language has been saved, so a
                        // null CurrentLanguage matters only in that case.
                        var languageCode = _languageManager.CurrentLanguage;
                        // The saved language wins. The current language is used only when nothing
                        // has been saved. Only the status texts are localised; the labels stay in
                        // English.
                        string defaultLanguageKey = (languageBuffer == null) ? languageCode.Code : languageBuffer.Code;

                        // ldic turns status keys into the printed text for the chosen language,
                        // both in this table and in the system test table.
                        Dictionary<string, string> ldic =  StatusDic(defaultLanguageKey);


                        // A part that is not connected, or connected but not read, is reported as
                        // "None" whatever its ReadStatus holds.
                        var displayStatus = (displayDevice != null && displayDevice.IsReaded) ? displayDevice.ReadStatus : "None";
                        // The controller, battery and pedal statuses follow the same rule as the
                        // display: "None" unless the part was found and read.
                        var ctlStatus = (controlerDevice != null && controlerDevice.IsReaded) ? controlerDevice.ReadStatus : "None";
                        var batStatus = (batteryDevice != null && batteryDevice.IsReaded) ? batteryDevice.ReadStatus : "None";
                        var pedStatus = (pedalDevice != null && pedalDevice.IsReaded) ? pedalDevice.ReadStatus : "None";
                        // This empty entry is the value for the "Diagnosis Result" header row.
                        result_initTableContentList.Add("");
                        // ldic is indexed directly, so it must hold a key for every ReadStatus
                        // value and for "None". A missing key throws KeyNotFoundException, which
                        // lands in the catch and shows the failure dialog.
                        result_initTableContentList.Add(ldic[displayStatus]);
                        // The statuses are added in label order: display, controller, battery,
                        // pedal sensor.
                        result_initTableContentList.Add(ldic[ctlStatus]);
                        result_initTableContentList.Add(ldic[batStatus]);
                        result_initTableContentList.Add(ldic[pedStatus]);
                        // result_row is 5 and both lists hold five entries.
                        for (int row = 0; row < result_row; row++)
                        {
                            var curText = result_initTableTextList[row];
                            var midText = result_initTableContentList[row];
                            for (int column = 0; column < result_coulumn; column++)
                            {
                                var isBold = (row == 0 && column == 0);
                                var fontSize = (row == 0 && column == 0) ? 12 : 10;
                                var nowText = (column == 0) ? curText : midText;
                                ResultTable.GetRow(row).GetCell(column).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, ResultTable, nowText, pLeft, textPosition20, isBold, fontSize));
                            }
                        }


                        // Both lists hold 22 entries in matching order. The first eleven are
                        // flags, and the rest are per-part results.
                        List<string> fieldList10 = new List<string>()
                        {
                            "hmiOK", "controllerOK", "batteryOK", "pedalSensorOK", "rpmSensorOK",
                            "motorOK", "brakeOK", "lightOK", "walkOK", "throttleOK", "supportOK",
                            "hmi", "controller", "battery", "motor", "pedalSensor", "rpmSensor",
                            "brake", "light", "support",  "walk", "throttle"
                        };

                        // The "...OK" flags compare the raw read status with the success text,
                        // before any localisation. The per-part fields further down only ask
                        // whether the part was read. So a part that was read with a failed status
                        // gives hmiOK "false" but hmi "OK". A part that was not found gives
                        // "false" and "Fail".
                        List<string> valueList10 = new List<string>()
                        {
                            (displayStatus == _textReadStatusSuccess) ? "true" : "false",
                            (ctlStatus == _textReadStatusSuccess) ? "true" : "false",
                            (batStatus == _textReadStatusSuccess) ? "true" : "false",
                            (pedStatus == _textReadStatusSuccess) ? "true" : "false",
                            "",
                            "",
                            "",
                            "",
                            "",
                            "",
                            "",
                            isDiagnosisReaded_Display ? "OK" : "Fail",
                            isDiagnosisReaded_CTL ? "OK" : "Fail",
                            isDiagnosisReaded_Battery ? "OK" : "Fail",
                            "",
                            isDiagnosisReaded_Pedal ? "OK" : "Fail",
                            "",
                            "",
                            "",
                            "",
                            "",
                            "",
                        };

                        // The result keys are written into the result object created at the start,
                        // one key per index.
                        for (int i = 0; i < fieldList10.Count; i++)
                        {
                            string key = fieldList10[i];
                            string value = valueList10[i];
                            reportDataObj["result"][key] = value;
                        }

                        //==================SystemTest
                        var test_row = DiagnosisItems.Count + 1;
                        // The table has one row per diagnosis item plus a header. For example, 3
                        // items give 4 rows, and an empty DiagnosisItems gives a header-only
                        // table.
                        var test_column = 2;
                        XWPFTable TestTable = document.CreateTable(test_row, test_column);
                        TestTable.Width = defaultTableWidth;
                        TestTable.SetColumnWidth(0, defaultFirstColumnWidth);
                        TestTable.SetColumnWidth(1, defaultSecondColumnWidth);

                        //文本内容初始化
                        List<string> test_initTableTextList = new List<string>();
                        // The labels are the item names in DiagnosisItems order. The header label
                        // is inserted after the loop.
                        test_initTableTextList = DiagnosisItems.Select(x => x.Name).ToList();
                        List<string> test_initTableContentList = new List<string>();
                        // This empty entry is the header's value, added before the per-item
                        // results so the content list runs header first.
                        test_initTableContentList.Add("");

                        // test_initTableTextList still has exactly DiagnosisItems.Count entries
                        // here, so i indexes both lists safely.
                        for (int i = 0; i < test_initTableTextList.Count; i++)
                        {
                            // IsReaded and IsNormal are compared with == true, so null and false
                            // are treated alike.
                            var isReaded = DiagnosisItems[i].IsReaded;
                            var isNormal = DiagnosisItems[i].IsNormal;

                            // Only an item that was read gets a normal or abnormal rating. An
                            // unread item prints the localised "none" status whatever IsNormal
                            // says.
                            var value = isReaded == true ?
                                                ((isNormal == true) ? ldic[_textNormal] : ldic[_textAbnormal])
                                                : ldic[_textReadStatusNone];

                            // Each result is appended after the header's empty entry, so item i
                            // lands at index i + 1, the same index its label reaches after the
                            // insert.
                            test_initTableContentList.Add(value);
                        }

                        // The header label is inserted only after the results loop, so label i and
                        // DiagnosisItems[i] share an index while the loop runs. Inserting it first
                        // would shift every label against its result. The content list instead
                        // starts with an empty entry for the header row.
                        test_initTableTextList.Insert(0, "Diagnosis System Test Result");


                        // test_row equals the length of both lists once the header has been
                        // inserted.
                        for (int row = 0; row < test_row; row++)
                        {
                            var curText = test_initTableTextList[row];
                            var midText = test_initTableContentList[row];
                            for (int column = 0; column < test_column; column++)
                            {
                                var isBold = (row == 0 && column == 0);
                                var fontSize = (row == 0 && column == 0) ? 12 : 10;
                                var nowText = (column == 0) ? curText : midText;
                                TestTable.GetRow(row).GetCell(column).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, TestTable, nowText, pLeft, textPosition20, isBold, fontSize));
                            }
                        }

                        // These eleven keys make up the whole test section of the JSON.
                        List<string> fieldList11 = new List<string>()
                        {
                            "light", "error", "gear", "cadence", "speed", "current", "capacity", "sensorTorque", "sensorVoltage", "brake", "wheelSpeed"
                        };

                        // The test section of the JSON always sends these eleven keys empty. The
                        // printed system test results are not copied into it.
                        List<string> valueList11 = new List<string>()
                        {
                            "", "", "", "", "", "", "", "", "", "", ""
                        };

                        // The loop writes the empty test values.
                        for (int i = 0; i < fieldList11.Count; i++)
                        {
                            string key = fieldList11[i];
                            string value = valueList11[i];
                            reportDataObj["test"][key] = value;
                        }

                        // 检查Problem字段是否为空
                        bool isProblemNotEmpty = !string.IsNullOrWhiteSpace(MechanicalDiagnosisInfo.Problem);

                        // 检查ImageList是否有内容
                        bool hasImage = MechanicalDiagnosisInfo != null && MechanicalDiagnosisInfo.ImageList != null && MechanicalDiagnosisInfo.ImageList.Count > 0;

                        // 检查FirmWareInfos中的条目
                        bool hasValidFirmWareInfo = false;
                        // Only the first entry that has a serial or a checked item matters. The
                        // loop keeps running, but the guard skips the checks once one is found.
                        if (MechanicalDiagnosisInfo != null && MechanicalDiagnosisInfo.FirmWareInfos != null)
                        {
                            foreach (var info in MechanicalDiagnosisInfo.FirmWareInfos)
                            {
                                // 如果已找到有效条目，则跳过后续检查
                                if (!hasValidFirmWareInfo)
                                {
                                    // 如果SeriesNumber字段不为空，视为有效
                                    if (!string.IsNullOrWhiteSpace(info.SeriesNumber))
                                    {
                                        hasValidFirmWareInfo = true;
                                    }
                                    // 如果FirmWareProblemItems中存在任何选中的项，视为有效
                                    else if (info.FirmWareProblemItems?.FirstOrDefault(x => x.IsChecked == true) != null)
                                    {
                                        hasValidFirmWareInfo = true;
                                    }
                                }
                            }
                        }

                        // 检查FirmWareErrorCodes中选中的错误代码
                        bool hasCheckedErrorCodes = MechanicalDiagnosisInfo != null && MechanicalDiagnosisInfo.FirmWareErrorCodes != null && MechanicalDiagnosisInfo.FirmWareErrorCodes.Count(x => x.IsChecked == true) > 0;

                        // 如果满足其中任一条件，则生成文档
                        if (isProblemNotEmpty || hasImage || hasValidFirmWareInfo || hasCheckedErrorCodes)
                        {
                            // This one-cell table is the heading of the mechanical diagnosis
                            // section. It is created only when at least one of the four conditions
                            // holds.
                            XWPFTable Table00 = document.CreateTable(1, 1);
                            Table00.Width = defaultTableWidth;
                            // A single column takes the full table width.
                            Table00.SetColumnWidth(0, (ulong)defaultTableWidth);
                            // The heading is bold at size 14, larger than the size 12 used for the
                            // other table headers.
                            Table00.GetRow(0).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table00, "Mechanical Diagnosis", pLeft, textPosition20, true, 14));

                            if (isProblemNotEmpty)
                            {
                                // The description is printed as "Description:" followed directly
                                // by the problem text, with no separator.
                                XWPFTable Table01 = document.CreateTable(1, 1);
                                Table01.Width = defaultTableWidth;
                                Table01.SetColumnWidth(0, (ulong)defaultTableWidth);
                                Table01.GetRow(0).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, Table01, "Description:" + MechanicalDiagnosisInfo.Problem, pLeft, textPosition20));
                            }

                            if (hasImage)
                            {
                                // Each image gets its own two-row table: a caption row reading
                                // "Image " and a row holding the picture.
                                for (int i = 0; i < MechanicalDiagnosisInfo.ImageList.Count; i++)
                                {
                                    XWPFTable ImageTable = document.CreateTable(2, 1);
                                    ImageTable.Width = defaultTableWidth;
                                    ImageTable.SetColumnWidth(0, (ulong)defaultTableWidth);

                                    // The caption is the same text for every image and carries no
                                    // index.
                                    ImageTable.GetRow(0).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, ImageTable, "Image ", pLeft, textPosition20, false, 10));

                                    // Row 1's cell receives the picture through a new paragraph
                                    // and run.
                                    XWPFTableCell Cell1 = ImageTable.GetRow(1).GetCell(0);

                                    // 添加一个截图
                                    int ImageWidth = 5000;
                                    int ImageHeight = 5000;
                                    // Each image is read from its stored path. A missing or locked
                                    // file throws and aborts the whole export before
                                    // document.Write.
                                    using (FileStream file = new FileStream(MechanicalDiagnosisInfo.ImageList[i].Path, FileMode.Open, FileAccess.Read))
                                    {
                                        XWPFRun imageRun = Cell1.AddParagraph().CreateRun();
                                        //根据图片真实大小设定跟word文档那个大小，可以不设置
                                        int width = (int)(ImageWidth / 587.00 * 38.4 * 9525);
                                        int height = (int)(ImageHeight / 587.00 * 38.4 * 9525);
                                        // The picture type and name follow the photo's own format.
                                        var extension = Path.GetExtension(MechanicalDiagnosisInfo.ImageList[i].Path).ToLower();
                                        // The extension is lowercased, so ".PNG" counts as PNG.
                                        // Any extension other than png or bmp, including none, is
                                        // inserted as JPEG.
                                        var pictureType = extension == ".png" ? PictureType.PNG : extension == ".bmp" ? PictureType.BMP : PictureType.JPEG;
                                        // Each picture's name carries its list index, e.g.
                                        // MechanicalDiagnosis0.png and MechanicalDiagnosis1.jpg,
                                        // so names stay distinct within one report.
                                        imageRun.AddPicture(file, (int)pictureType, "MechanicalDiagnosis" + i.ToString() + extension, width, height);
                                    }
                                }
                            }

                            if (hasValidFirmWareInfo)
                            {
                                // Every entry is visited here, not only the valid ones.
                                // FirmWareProblemItems is used without ?. , so each entry must
                                // have a non-null list.
                                foreach (var FirmWareInfo in MechanicalDiagnosisInfo.FirmWareInfos)
                                {
                                    var name = FirmWareInfo.Name;
                                    var SeriesNumber = FirmWareInfo.SeriesNumber;

                                    // Only checked items are printed, in the order they appear in
                                    // the entry's list.
                                    var FirmWareProblemItems = FirmWareInfo.FirmWareProblemItems.Where(x => x.IsChecked == true).ToList();
                                    var row7 = FirmWareProblemItems.Count;
                                    var headerRowCount = 2;

                                    // An entry with neither a serial number nor a checked item
                                    // prints nothing.
                                    if (!string.IsNullOrWhiteSpace(SeriesNumber) || row7 > 0)
                                    {
                                        // headerRowCount is a row offset: two rows hold the
                                        // type and serial, then there is one row per checked item.
                                        // Example: three checked items give a 5-row table with the
                                        // items in rows 2 to 4.
                                        XWPFTable FirmWareTable = document.CreateTable(row7 + headerRowCount, 1);
                                        FirmWareTable.Width = defaultTableWidth;
                                        FirmWareTable.SetColumnWidth(0, (ulong)defaultTableWidth);

                                        // The header row prints the entry's Name, while the JSON
                                        // below groups items by Union.
                                        FirmWareTable.GetRow(0).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, FirmWareTable, "Type:" + name, pLeft, textPosition20, true, 12));
                                        // When only problem items are checked and the serial is
                                        // blank, this row prints just "SeriesNumber:".
                                        FirmWareTable.GetRow(1).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, FirmWareTable, "SeriesNumber:" + SeriesNumber, pLeft, textPosition20));

                                        if (row7 > 0)
                                        {
                                            // The guard is redundant with the loop bound but keeps
                                            // the layout clear: a table with no checked items has
                                            // only its two header rows.
                                            for (int i = 0; i < row7; i++)
                                            {
                                                // Item i goes into row i + 2, after the type and
                                                // serial rows.
                                                FirmWareTable.GetRow(i + headerRowCount).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, FirmWareTable, FirmWareProblemItems[i].Title, pLeft, textPosition20));
                                            }
                                        }
                                    }

                                }
                            }

                            if (hasCheckedErrorCodes)
                            {
                                // Only checked error codes are listed. hasCheckedErrorCodes
                                // guarantees at least one.
                                var filteredErrorCodes = MechanicalDiagnosisInfo.FirmWareErrorCodes.Where(x => x.IsChecked == true).ToList();
                                var row7 = filteredErrorCodes.Count;
                                var headerRowCount = 2;

                                // This follows the same layout as the part blocks: row 1 carries
                                // only the "SeriesNumber:" label, and the codes fill rows 2
                                // onward.
                                XWPFTable ErrorCodeTable = document.CreateTable(row7 + headerRowCount, 1);
                                ErrorCodeTable.Width = defaultTableWidth;
                                ErrorCodeTable.SetColumnWidth(0, (ulong)defaultTableWidth);

                                ErrorCodeTable.GetRow(0).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, ErrorCodeTable, "Type:Error Code", pLeft, textPosition20, true, 12));
                                ErrorCodeTable.GetRow(1).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, ErrorCodeTable, "SeriesNumber:", pLeft, textPosition20));

                                for (int i = 0; i < row7; i++)
                                {
                                    // Each code's Name fills one row from row 2 onward, in
                                    // collection order.
                                    ErrorCodeTable.GetRow(i + headerRowCount).GetCell(0).SetParagraph(NpoiWordParagraphTextStyleHelper.Instance.SetTableParagraphInstanceSetting(document, ErrorCodeTable, filteredErrorCodes[i].Name, pLeft, textPosition20));
                                }
                            }
                        }
                        // Tables appear in the document in the order CreateTable was called, so
                        // moving a block above changes the printed order. The file is written
                        // here, before SaveReport. If SaveReport throws, the report stays on disk
                        // but the catch still shows the failure dialog.
                        document.Write(stream);

                        // 保存报告的json文件调用接口
                        var bikeErrorDetection = MechanicalDiagnosisInfo;
                        // defect starts empty and stays empty when no firmware entry has a checked
                        // item.
                        var defect = "";
                        var defectList = new List<string>();

                        // This block is guarded against a null FirmWareInfos, though the lookups
                        // above already needed a non-null list.
                        if (bikeErrorDetection.FirmWareInfos != null)
                        {
                            foreach (var item in bikeErrorDetection.FirmWareInfos)
                            {
                                // Unlike the printed blocks, this step lists the checked items of
                                // every entry, whether or not it has a serial number.
                                if (item.FirmWareProblemItems.Count(x => x.IsChecked) > 0)
                                {
                                    // Union selects the list name. The printed tables use Name
                                    // instead.
                                    var union = item.Union;
                                    string listName = "";
                                    // Matching is exact and case-sensitive, so "hmi" falls through
                                    // to the default branch.
                                    switch (union)
                                    {
                                        case "BIKE":
                                            listName = "bikeList";
                                            break;
                                        case "MOTOR":
                                            listName = "motorList";
                                            break;
                                        case "HMI":
                                            listName = "HMIList";
                                            break;
                                        case "SEN":
                                            listName = "SENList";
                                            break;
                                        case "CTL":
                                            listName = "CTLList";
                                            break;
                                        case "BAT":
                                            listName = "BATList";
                                            break;

                                        // A union outside the six listed ones groups its items
                                        // under "UnknowList".
                                        default:
                                            listName = "UnknowList";
                                            break;
                                    }

                                    // One fragment is produced for each checked item, so an entry
                                    // with two checked items adds two fragments under the same
                                    // list name.
                                    item.FirmWareProblemItems.Where(x => x.IsChecked == true).ForEach(x =>
                                    {
                                        //json 模板
                                        string newDefect = $"\"{listName}\":\"{x.Title}\"";
                                        defectList.Add(newDefect);
                                    });
                                }
                            }
                        }
                        // The fragments are joined with commas and no enclosing braces, e.g.
                        // "bikeList":"A","CTLList":"B". With no checked items the string is empty.
                        defect = string.Join(",", defectList);

                        // This call runs inside the using block, so the report file stays open
                        // until the back end responds.
                        await _systemDiagnosisService.SaveReport(ctlSN, defect, reportDataObj, bikeErrorDetection);
                    }

                    // The reset runs only after the file is written and SaveReport has returned.
                    // Any exception above skips it, so the checked findings, text and images
                    // survive for another export.
                    MechanicalDiagnosisInfo.Problem = string.Empty;
                    // HasImage is cleared together with ImageList so the two stay consistent for
                    // the next report.
                    MechanicalDiagnosisInfo.HasImage = false;
                    // A new collection replaces the old one instead of clearing it, so anything
                    // still holding the old instance keeps its items.
                    MechanicalDiagnosisInfo.ImageList = new ObservableCollection<UploadFileInfo>();
                    // Error codes are unchecked but kept, so the same code list is offered again.
                    MechanicalDiagnosisInfo.FirmWareErrorCodes.ForEach(x => x.IsChecked = false);
                    MechanicalDiagnosisInfo.FirmWareInfos.ForEach(x =>
                    {
                        // The serials become empty, not null. Under the precedence rule above, the
                        // next export prints an empty SN for any HMI, CTL, BAT or SEN entry until
                        // a serial is entered again, even when the part is connected.
                        x.SeriesNumber = string.Empty;
                        x.FirmWareProblemItems.ForEach(m => m.IsChecked = false);
                    });


                    // CloseDialog and OpenDialog need handlers. With none, ?. yields a null Task,
                    // and awaiting it throws NullReferenceException, which sends a finished export
                    // into the catch.
                    await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
                    // The success dialog opens after the current dialog is closed and carries
                    // _textExportSuccessfully.
                    await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()
                    {
                        Identity = "SuccessDialog",
                        Message = _textExportSuccessfully,
                        IsNeedClose = true
                    }));
                }
                catch (Exception ex)
                {
                    // Any failure in the try ends here, including one after the file is written.
                    // Only the message text is logged, and the findings are kept.
                    _logger.LogError("【GenerateReport】Error：" + ex.Message);
                    // The same null-handler rule applies here, but an exception thrown inside the
                    // catch leaves the method and reaches the caller.
                    await CloseDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()));
                    // The error dialog uses the same close-then-open sequence as the success path,
                    // with _textExportFailed and the "ErrorDialog" identity.
                    await OpenDialog?.Invoke(this, new BesstEventArgs<MainDialogModel>(new MainDialogModel()
                    {
                        Identity = "ErrorDialog",
                        Message = _textExportFailed,
                        IsNeedClose = true
                    }));
                }
            }
        }
    }
}
