/*
 * Reads one device's basic record over CAN and runs the live system-diagnosis mode, in which
 * parsed bus values decide whether the selected diagnosis step passes. ReadSingleDeviceBasicInfo
 * clears the matching DeviceBasices entry and shows a timed progress bar. It then asks
 * _canReadService for serial, versions and type, plus mileage for the HMI or capacity and cell
 * data for the battery, and fills the entry and its ReadStatus. SystemDiagnosis(true) switches
 * mode, wakes the devices, attaches ProcessPacket to the packet delegate and starts the
 * CheckConnection timer; SystemDiagnosis(false) and NotifyBstConnect detach the handler and drop
 * the timer. ProcessPacket sets isCTLOnHMIOff, which CheckConnection reads and clears on its next
 * tick, while _notityService_NotifyParsedEvent writes live values into SelectedDiagnosisItem,
 * BatBasicInfo and the CTL entry.
 */
using NetSparkleUpdater;
using System;

using System.Collections.Generic;

using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Splat;
using Besst.Events;
using System.Reactive.Linq;
using Besst.Core.Services.Abstractions;
using Microsoft.Extensions.Logging;
using System.Windows.Input;
using Avalonia;
using System.Threading.Tasks;
using Besst.Core.ViewModels.Interfaces.MainWindow.SystemDiagnosis;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using NPOI;
using DynamicData;
using System.Reactive.Subjects;
using System.Linq;
using Besst.Core.Services.Abstractions.Models.Diagnosis;
using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using System.Dynamic;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.DeviceTool;
using System.Reactive;
using Avalonia.Threading;
using ElneLia;
using ElneLia.Common;

namespace Besst.Core.ViewModels.Implementations.MainWindow.SystemDiagnosis
{
    public partial class SystemDiagnosisViewModel : ViewModelBase, ISystemDiagnosisViewModel, IActivatableViewModel
    {
        #region 属性

        /// <summary>
        /// 声投角所处的档，数据绑定
        /// </summary>
        [Reactive]
        public partial bool IsOnTorque { get; set; }
        /// <summary>
        /// 当前的车速
        /// </summary>
        [Reactive]
        public partial float CurrentSpeed { get; set; }
        /// <summary>
        /// 当前的档数
        /// </summary>
        [Reactive]
        public partial string CurrentGear { get; set; }
        /// <summary>
        /// 速度的档集合，最长记录40个
        /// </summary>
        [Reactive]
        public partial List<string> GearList { get; set; }
        /// <summary>
        /// 灯的状态的集合，最长记录20个
        /// </summary>
        [Reactive]
        public partial List<float> LightList { get; set; }
        /// <summary>
        /// 踏频的集合，最长记录40个
        /// </summary>
        [Reactive]
        public partial List<float> CadenceList { get; set; }
        /// <summary>
        /// 是否在诊断
        /// </summary>
        [Reactive]
        public partial bool IsOnDiagnosis { get; set; }
        /// <summary>
        /// 是否正在读取单个设备信息
        /// </summary>
        [Reactive]
        public partial bool DeviceIsReading { get; set; }
        /// <summary>
        /// 当前的功能描述
        /// </summary>
        [Reactive]
        public partial string StateDialogText { get; set; }

        #endregion

        /// <summary>
        /// Does nothing when DeviceBasices has no entry for the device. Otherwise the entry is
        /// blanked and marked as reading, then refilled from _canReadService, with DeviceIsReading
        /// raised for the whole read. Any exception is logged and both reading flags are dropped,
        /// leaving whatever had been written to the entry so far.
        /// </summary>
        public async Task ReadSingleDeviceBasicInfo(DEVICE device)
        {
            try
            {
                //检查有没有这个设备的对象
                var deviceInfoObj = DeviceBasices.FirstOrDefault(x => x.Device == device);
                if (deviceInfoObj != null)
                {
                    //显示参数提取中->全局控制灯光变化（偶尔会出现写入功能码后无法提取数据的情况，先提再写保证用户体验）
                    //重置setupinfo的内容
                    deviceInfoObj.IsReaded = false;
                    // Fields are blanked before the read so that a failed or partial read does not
                    // show values left over from an earlier one.
                    deviceInfoObj.SerialNumber = "";
                    deviceInfoObj.HardwareVersion = "";
                    deviceInfoObj.SoftwareVersion = "";
                    deviceInfoObj.DeviceType = "";
                    deviceInfoObj.ReadStatus = "";
                    deviceInfoObj.TotalMileage = "";
                    deviceInfoObj.IOTMAC = "";
                    deviceInfoObj.IOTIMEI = "";
                    deviceInfoObj.BatRMFCC = "";
                    deviceInfoObj.BatHL = "";
                    deviceInfoObj.ReadDeviceInfoProgress = 0;
                    // BatRMFCC is cleared here, so the battery branch below only shows a capacity
                    // text that has been set again during this read. The parsed-event handler
                    // further down does that on every event.
                    BatRMFCC = "";

                    // DeviceIsReading is the view-model-wide flag, while DeviceInfoIsReading marks
                    // only this entry. IsReaded stays true afterwards to show that the entry has
                    // been read at least once.
                    DeviceIsReading = true;
                    deviceInfoObj.DeviceInfoIsReading = true;//板卡信息读取中的标识
                    deviceInfoObj.IsReaded = true;//是否已读取过的标识

                    //启动一个线程，用于进度条显示
                    var tokenSource = new System.Threading.CancellationTokenSource();
                    var token = tokenSource.Token;
                    // The progress loop is not awaited and is timed rather than tied to the read:
                    // it steps from 0 to 99 every 50 ms, about 5 s in all, while the awaits below
                    // run. The token given to Task.Run only stops a task that has not started yet,
                    // so the loop polls tokenSource itself.
                    Task.Run(() =>
                    {
                        for (var i = 0; i < 100; i++)
                        {
                            // Cancellation jumps the bar to 100 and ends the loop, so a fast read
                            // does not leave a half-filled bar behind.
                            if (tokenSource.IsCancellationRequested == true)
                            {
                                deviceInfoObj.ReadDeviceInfoProgress = 100;
                                return;
                            }
                            // For example, after about 1 s the loop is near i = 20, so the bar
                            // shows 20 whatever the read has actually done.
                            deviceInfoObj.ReadDeviceInfoProgress = i;
                            //低于0.5s成功后，进度条再补足剩余的上去
                            System.Threading.Thread.Sleep(50);
                        }
                    }, token);

                    //提取单个设备的基础详情
                    var deviceBasicInfo = await _canReadService.ReadDeviceBasicInfo(device);
                    //判定正常读取还是异常，用于置顶
                    if (string.IsNullOrWhiteSpace(deviceBasicInfo.SerialNumber) || string.IsNullOrWhiteSpace(deviceBasicInfo.SoftwareVersionNumber) || string.IsNullOrWhiteSpace(deviceBasicInfo.HardwareVersinNumber) || string.IsNullOrWhiteSpace(deviceBasicInfo.DeviceType))
                    {
                        // ReadResult is false if any of the four basic fields is null or
                        // whitespace. The IOT branch further down can still turn a true result
                        // into false.
                        deviceInfoObj.ReadResult = false;
                    }
                    else
                    {
                        deviceInfoObj.ReadResult = true;
                    }

                    //提取单个设备的基础详情，如果是仪表的话，提取累计骑行里程
                    string totalMileage = string.Empty;
                    // Only the HMI gets a mileage read. For every other device totalMileage stays
                    // empty, and the entry's TotalMileage is written as empty below.
                    if (device == DEVICE.BST_DEV_HMI)
                    {
                        totalMileage = await _canReadService.GetTotalMileageAync();
                    }
                    else if (device == DEVICE.BST_DEV_BAT)
                    {
                        //获取电池电量
                        if (NotityService.BATOnline == true)
                        {
                            // For example, a BatRMFCC of "500/1000" is shown as "500/1000 mAh".
                            // When the battery is not reported online, the field stays empty.
                            deviceInfoObj.BatRMFCC = string.IsNullOrWhiteSpace(BatRMFCC) ? "" : BatRMFCC + " mAh";
                        }
                        else
                        {
                            deviceInfoObj.BatRMFCC = "";
                        }
                        //电池基础详情弹框中的内容，要附在电池的读取操作
                        //1、 电池基础信息的初始化
                        InitBatBasicInfo();
                        //2、提取电池详情
                        var batDict = await _canReadService.GetBatteryInfoAync();
                        //3、字典的映射
                        if (batDict.ContainsKey("cycleLife"))
                        {
                            // Each dictionary key is copied only when present, so a missing key
                            // leaves the empty string that InitBatBasicInfo set just before.
                            BatBasicInfo.ChargingCyclenumber = batDict["cycleLife"].ToString();
                        }
                        if (batDict.ContainsKey("maxChargeInterval"))
                        {
                            BatBasicInfo.MaxUnchargeDinterval = batDict["maxChargeInterval"].ToString();
                        }
                        if (batDict.ContainsKey("currentChargeInterval"))
                        {
                            BatBasicInfo.CurrentUnchargeDinterval = batDict["currentChargeInterval"].ToString();
                        }
                        //转换单体电压类型
                        if (batDict.ContainsKey("cell1_7"))
                        {
                            // The cell values are cast straight to int[]. A value of any other
                            // type throws InvalidCastException, which the outer catch logs.
                            BatBasicInfo.Cell1To7Voltage = string.Join(",", (int[])batDict["cell1_7"]);
                        }
                        if (batDict.ContainsKey("cell8_14"))
                        {
                            BatBasicInfo.Cell8To14Voltage = string.Join(",", (int[])batDict["cell8_14"]);
                        }

                        //首先读取电池串数
                        var batStrNum = await _canReadService.getBATStrNum();
                        // A cell count of zero or less skips the per-cell read entirely and leaves
                        // BatHL empty.
                        if (batStrNum > 0)
                        {
                            //计算需要读取多少个使用0x11119命令读取的帧，每帧返回为小数点后一位精度的4个单体电压值。
                            var batStrNumInt = (int)Math.Ceiling(batStrNum / 4.0);
                            //获取单体电压
                            var CellVol = "";
                            // For example, 13 cells give Math.Ceiling(13 / 4.0) = 4 frames, which
                            // can return up to 16 values. The frames are requested by number as
                            // text, from "1" to "4".
                            for (var i = 0; i < batStrNumInt; i++)
                            {
                                var CellVolList = await _canReadService.getCellVol((i + 1).ToString());
                                CellVol += string.Join(",", CellVolList);
                                // A comma goes between frames but not after the last one; for
                                // example, frames 1,2,3,4 and 5,6 join into "1,2,3,4,5,6".
                                if (i != batStrNumInt - 1)
                                {
                                    CellVol += ",";
                                }
                            }
                            // The max/min pair is only computed when at least batStrNum values
                            // came back. A shorter list leaves BatHL empty.
                            if (CellVol.Split(",").Length >= batStrNum)
                            {
                                //计算压差
                                var volList = CellVol.Split(",");
                                // Values past the cell count are dropped; with 13 cells and 16
                                // values returned, the last 3 are cut. An empty or non-numeric
                                // entry makes Convert.ToInt32 below throw into the outer catch.
                                volList = volList.ToList().Skip(0).Take(batStrNum).ToArray();
                                // Min and Max both start from the first cell, and the loop
                                // compares the rest against them.
                                var Min = Convert.ToInt32(volList[0]);
                                var Max = Convert.ToInt32(volList[0]);
                                for (var i = 1; i < volList.Length; i++)
                                {
                                    if (Convert.ToInt32(volList[i]) < Min)
                                    {
                                        Min = Convert.ToInt32(volList[i]);
                                    }
                                    if (Convert.ToInt32(volList[i]) > Max)
                                    {
                                        Max = Convert.ToInt32(volList[i]);
                                    }
                                }
                                // The text is max then min; for example, cells 4100, 4050 and 4080
                                // give "4100/4050 mV".
                                var data = Max.ToString() + "/" + Min.ToString();
                                deviceInfoObj.BatHL = string.IsNullOrWhiteSpace(data) ? "" : data + " mV";
                            }
                        }
                    }

                    //提取中 全局控制灯光变化（偶尔会出现写入功能码后无法提取数据的情况，先提再写保证用户体验）
                    tokenSource.Cancel();
                    // The 100 ms pause is longer than one 50 ms step, so the progress loop
                    // normally sees the cancellation and stops before the line below writes 100. If the read
                    // took longer than about 5 s, the loop has already ended at 99.
                    System.Threading.Thread.Sleep(100);
                    deviceInfoObj.ReadDeviceInfoProgress = 100;

                    //提取完成   全局控制灯光变化（偶尔会出现写入功能码后无法提取数据的情况，先提再写保证用户体验）                   
                    deviceInfoObj.DeviceInfoIsReading = false;
                    // BatBasicInfo gets the same four basic fields only after the progress bar has
                    // finished. InitBatBasicInfo cleared them earlier in the battery branch.
                    if (device == DEVICE.BST_DEV_BAT)
                    {
                        //在BatBasicInfo重新赋值
                        BatBasicInfo.SerialNumber = deviceBasicInfo.SerialNumber;
                        BatBasicInfo.SoftwareVersionNumber = deviceBasicInfo.SoftwareVersionNumber;
                        BatBasicInfo.HardwareVersinNumber = deviceBasicInfo.HardwareVersinNumber;
                        BatBasicInfo.DeviceType = deviceBasicInfo.DeviceType;
                    }
                    //计算 状态
                    if (device == DEVICE.BST_DEV_IOT)
                    {
                        // IOT entries also need both MAC and IMEI. Either one null or empty turns
                        // ReadResult false, even if all four basic fields were present.
                        deviceInfoObj.IOTMAC = deviceBasicInfo.IOTMAC;
                        deviceInfoObj.IOTIMEI = deviceBasicInfo.IOTIMEI;
                        //如果IOT读取的内容中存在空值，就判定这个结果为异常
                        if (string.IsNullOrEmpty(deviceInfoObj.IOTMAC) || string.IsNullOrEmpty(deviceInfoObj.IOTIMEI))
                        {
                            deviceInfoObj.ReadResult = false;
                        }
                    }

                    // These fields are written even when blank, which is how a field that failed
                    // to read shows up empty.
                    deviceInfoObj.SerialNumber = deviceBasicInfo.SerialNumber;
                    deviceInfoObj.SoftwareVersion = deviceBasicInfo.SoftwareVersionNumber;
                    deviceInfoObj.HardwareVersion = deviceBasicInfo.HardwareVersinNumber;
                    deviceInfoObj.DeviceType = deviceBasicInfo.DeviceType;
                    // deviceReadNum counts the non-blank basic fields. A count of 0 gives
                    // _textReadStatusNone, all 4 give _textReadStatusSuccess, and 1 to 3 give
                    // _textReadStatusLost; for example, serial and type present with both versions
                    // blank gives 2 and the lost text.
                    var deviceReadNum = 0;
                    if (!string.IsNullOrWhiteSpace(deviceBasicInfo.SerialNumber))
                    {
                        deviceReadNum++;
                    }
                    if (!string.IsNullOrWhiteSpace(deviceBasicInfo.SoftwareVersionNumber))
                    {
                        deviceReadNum++;
                    }
                    if (!string.IsNullOrWhiteSpace(deviceBasicInfo.HardwareVersinNumber))
                    {
                        deviceReadNum++;
                    }
                    if (!string.IsNullOrWhiteSpace(deviceBasicInfo.DeviceType))
                    {
                        deviceReadNum++;
                    }
                    if (deviceReadNum == 0)
                    {
                        deviceInfoObj.ReadStatus = _textReadStatusNone;
                    }
                    else if (deviceReadNum == 4)
                    {
                        deviceInfoObj.ReadStatus = _textReadStatusSuccess;
                    }
                    else
                    {
                        deviceInfoObj.ReadStatus = _textReadStatusLost;
                    }

                    //计算 总骑行里程
                    deviceInfoObj.TotalMileage = totalMileage;

                    //更新右侧机械诊断页签中的固件版本号
                    if (MechanicalDiagnosisInfo != null && MechanicalDiagnosisInfo.FirmWareInfos != null)
                    {
                        // The firmware row is matched by Union, not by Device, and only its
                        // SeriesNumber is updated. A device without a matching row is skipped.
                        var firmWareBasic = MechanicalDiagnosisInfo.FirmWareInfos.FirstOrDefault(x => x.Union == deviceInfoObj.Union);
                        if (firmWareBasic != null)
                        {
                            firmWareBasic.SeriesNumber = deviceBasicInfo.SerialNumber;
                        }
                    }
                    // DeviceIsReading drops here. VerifyProAuths then runs on the pool without
                    // being awaited, so this method returns before it finishes, and its exceptions
                    // never reach the catch below.
                    DeviceIsReading = false;

                    //用于整机读取完成前(5s)，重读一次来强制认证升级下载区
                    Task.Run(() =>
                    {
                        //验证是否存在Pro的认证权限 
                        VerifyProAuths();
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure in the reads above lands here. The progress loop keeps counting to
                // 99 on this path, because its token is cancelled only on the success path.
                DeviceIsReading = false;
                // The entry is released too, so its progress bar does not stay up.
                var deviceInfoObj = DeviceBasices.FirstOrDefault(x => x.Device == device);
                if (deviceInfoObj != null) { deviceInfoObj.DeviceInfoIsReading = false; }
                // Only the exception message is logged, not its stack trace.
                _logger.LogError("【ReadSingleDeviceBasicInfo】发生错误：" + ex.Message);
            }
        }
        /// <summary>
        /// 初始化电池基础信息的值
        /// </summary>
        public void InitBatBasicInfo()
        {
            // Does nothing when BatBasicInfo is null. Otherwise it clears every field that the
            // battery branch of ReadSingleDeviceBasicInfo and the parsed-event handler fill, so
            // readings from an earlier battery do not linger. The handler's live values come back
            // on their next matching event.
            if (BatBasicInfo != null)
            {
                BatBasicInfo.SerialNumber = "";
                BatBasicInfo.HardwareVersinNumber = "";
                BatBasicInfo.SoftwareVersionNumber = "";
                BatBasicInfo.DeviceType = "";
                BatBasicInfo.Asoc = "";
                BatBasicInfo.Rsoc = "";
                BatBasicInfo.BatteryVoltage = "";
                BatBasicInfo.RemainingCapacity = "";
                BatBasicInfo.FullChargeCapacity = "";
                BatBasicInfo.Temperature = "";
                BatBasicInfo.BatCurrent = "";
                BatBasicInfo.Cell1To7Voltage = "";
                BatBasicInfo.Cell8To14Voltage = "";
                BatBasicInfo.ChargingCyclenumber = "";
                BatBasicInfo.CurrentUnchargeDinterval = "";
                BatBasicInfo.MaxUnchargeDinterval = "";
            }
        }

        /// <summary>
        /// OpenDialog handlers return a Task, which NotifyBstConnect awaits, falling back to
        /// Task.CompletedTask when nothing is subscribed or a handler returns null. CloseDialog
        /// uses the same delegate type.
        /// </summary>
        public event OpenDialogEventHandler OpenDialog;
        public event OpenDialogEventHandler CloseDialog;
        #region  开启或关闭系统诊断
        /// <summary>
        /// 开启或关闭系统诊断
        /// <param name="isStart">true代表开启，false代表关闭</param>
        /// </summary>
        /// <returns>返回true代表成功，其余代表失败</returns>
        private async Task<bool> SystemDiagnosis(bool isStart)
        {
            //用于判定开启或关闭系统诊断的结果，默认为fasle
            var switchResult = false;
            //44=唤醒 所有ECU
            var setKeyHighLow = false;
            // Both result flags start false, and the method returns their AND, so true needs both
            // the mode switch and the wake-up call to succeed. An exception before either call
            // finishes leaves that flag false.
            try
            {
                if (isStart)
                {
                    switchResult = await _deviceToolService.SwitchModel("01");//01代表进入诊断模式
                    System.Threading.Thread.Sleep(500);//写入功能码后必须要延迟一段时间后才能写入下一个功能码

                    // After the wake-up, ProcessPacket is attached to the packet delegate, and a
                    // timer runs CheckConnection first after 500 ms and then every 100 ms.
                    setKeyHighLow = await _deviceToolService.WakeUpAsync("0000");
                    //转到监听当前灯光状态的CAN数据包解析
                    device.canpacketDelegate += ProcessPacket;
                    //启动一个定时器，检查HMI与总成之间是否保持良好的通讯
                    _checkCTLVolTimer = new System.Threading.Timer(CheckConnection, null, 500, 100);
                    //初始化标识是否打开灯的状态的集合
                    foreach (var item in DiagnosisItems)
                    {
                        // Every diagnosis item's result flags are cleared, so passes from an
                        // earlier run do not carry over. The parsed-event handler only ever sets
                        // them to passed.
                        item.IsReaded = false;
                        item.IsFail = false;
                        item.IsNormal = false;
                    }
                    // ctlvolCount restarts, so low-voltage ticks from an earlier run do not count
                    // toward the next wake-up.
                    ctlvolCount = 0;
                }
                else
                {
                    //退出监听当前灯光状态的CAN数据包解析
                    device.canpacketDelegate -= ProcessPacket;

                    // Stopping runs in reverse order: the handler is detached first, so no packet
                    // touches isCTLOnHMIOff while the wake-up and mode-switch calls run, and the
                    // timer goes last.
                    setKeyHighLow = await _deviceToolService.WakeUpAsync("0101");
                    switchResult = await _deviceToolService.SwitchModel("00");
                    //释放定时器
                    if (_checkCTLVolTimer != null) { _checkCTLVolTimer.Dispose(); }
                    // Setting the field to null is what a CheckConnection tick still in flight
                    // checks before it re-arms the timer.
                    _checkCTLVolTimer = null;
                    ctlvolCount = 0;
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged; the flags reached so far still decide the returned
                // result.
                _logger.LogError("【SystemDiagnosis】发生错误：" + ex.Message);
            }
            return switchResult && setKeyHighLow;
        }

        /// <summary>
        /// 检查HMI与总成之间的通讯
        /// </summary>
        /// <param name="state"></param>
        private async void CheckConnection(object state)
        {
            // This is an async void timer callback, so the catch below is the only place its
            // errors are handled. Each tick reads the voltage, may send a wake-up call, then
            // clears the flag and re-arms the timer.
            try
            {
                // The timer is paused while this tick awaits, so ticks do not overlap; it is re-armed
                // at the end.
                _checkCTLVolTimer?.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                var ctlvol = await _canReadService.GetCTLVoltage();
                // The raw reading is scaled by 0.109 before being compared with 10. For example, a
                // raw 100 gives 10.9 and counts as up, while a raw 90 gives 9.81 and counts as
                // low.
                double ctlvolm = ctlvol * 0.109;
                //如果就绪则使用CTL工具唤醒HMI
                if (ctlvolm > 10 && isCTLOnHMIOff)
                {
                    // This wake-up only happens on a tick after ProcessPacket saw the CTL within
                    // the last 100 ms while the HMI had been silent for more than 100 ms.
                    await _deviceToolService.WakeUpAsync("0100");
                }
                // A scaled value of exactly 10 counts neither as up nor as low.
                if (ctlvolm < 10)
                {
                    // ctlvolCount is not cleared when the voltage recovers, so low ticks add up
                    // across the whole run. The 21st low tick repeats the wake-up call used at
                    // start and resets the count.
                    ctlvolCount++;
                    if (ctlvolCount > 20)
                    {
                        await _deviceToolService.WakeUpAsync("0000");
                        ctlvolCount = 0;
                    }
                }
                // The flag is cleared on every tick that gets this far, whatever the voltage. A
                // later packet must set it again before the next wake-up.
                isCTLOnHMIOff = false;
                if (_checkCTLVolTimer != null)
                {
                    // Stopping disposes the timer and sets it to null while a callback may still be
                    // awaiting, hence the check before re-arming; a timer disposed between the two
                    // ends in the catch below.
                    _checkCTLVolTimer.Change(100, 100);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("【CheckConnection】发生错误：" + ex.Message);
                // A failed tick re-arms the timer too, unless stopping has disposed it.
                try { _checkCTLVolTimer?.Change(100, 100); } catch (ObjectDisposedException) { }
            }
        }

        /// <summary>
        /// 交互CAN返回数据包
        /// </summary>
        /// <param name="pack">CAN数据包</param>
        public void ProcessPacket(ElneLia.BasePacket.Packet pack)
        {
            // Runs for each packet while diagnosis is on. A packet from the CTL or the HMI
            // refreshes that source's last-seen time, and then the ages of both are compared.
            if (pack.Source == ElneLia.Common.DEVICE.BST_DEV_CTL)
            {
                lastCTLOnTime = DateTime.Now;
            }
            if (pack.Source == ElneLia.Common.DEVICE.BST_DEV_HMI)
            {
                lastHMIOnTime = DateTime.Now;
            }
            // Ages are rounded to whole milliseconds. For example, a CTL packet just now with the
            // last HMI packet 250 ms ago gives 0 and 250, which sets the flag; an HMI packet
            // within 100 ms leaves the flag unchanged.
            var ctlTimeSpan = DateTime.Now - lastCTLOnTime;
            double ctlms = Math.Round(ctlTimeSpan.TotalMilliseconds, 0);
            var hmiTimeSpan = DateTime.Now - lastHMIOnTime;
            double hmims = Math.Round(hmiTimeSpan.TotalMilliseconds, 0);
            if (ctlms <= 100 && hmims > 100)
            {
                // Set here and cleared by CheckConnection on its next tick.
                isCTLOnHMIOff = true;
            }
        }

        /// <summary>
        /// 监听CAN数据
        /// </summary>
        private void _notityService_NotifyParsedEvent(object? sender, GetNotifyParsedEventArgs e)
        {
            var notifyParsed = e.NotifyParsed;

            // Nothing in this handler runs without a SelectedDiagnosisItem, including the battery
            // values and the CTL speed-limit and wheel fields near the end. Sort picks the step
            // being scored, and each step is scored only while IsOnDiagnosis is true.
            if (SelectedDiagnosisItem != null)
            {
                //刹车状态
                if (notifyParsed.ContainsKey("Brake"))
                {
                    // Step 0 follows the brake value. The indicator is on only when the value is
                    // 3, and the same value marks the step as passed.
                    var brake = notifyParsed["Brake"];
                    if (SelectedDiagnosisItem.Sort == 0 && IsOnDiagnosis)
                    {
                        if (brake == 3)
                        {
                            SelectedDiagnosisItem.BrakeIndicator = true;
                        }
                        else
                        {
                            SelectedDiagnosisItem.BrakeIndicator = false;
                        }
                        if (brake == 3)
                        {
                            // A passed step is not turned back to failed anywhere in this handler;
                            // SystemDiagnosis(true) clears these flags.
                            SelectedDiagnosisItem.IsReaded = true;//展示正常/异常状态
                            SelectedDiagnosisItem.IsNormal = true;//设定状态为正常
                            SelectedDiagnosisItem.IsFail = false;//设定状态为异常
                        }
                    }
                }
                //大灯状态=1时为开启状态
                if (notifyParsed.ContainsKey("LightState"))
                {
                    var lightState = notifyParsed["LightState"];
                    if (SelectedDiagnosisItem.Sort == 1 && IsOnDiagnosis)
                    {
                        if (lightState == 1)
                        {
                            SelectedDiagnosisItem.HeadLightIndicator = true;
                        }
                        else
                        {
                            SelectedDiagnosisItem.HeadLightIndicator = false;
                        }
                        //给变化的灯的状态添加20个缓存数量
                        LightList.Add(lightState);
                        // Once the buffer passes 20 samples, the first 20 are removed, so the 21st
                        // sample leaves only itself. For example, 20 off samples followed by one
                        // on sample become a list holding just the on sample.
                        if (LightList.Count > 20)
                        {
                            LightList.RemoveRange(0, 20);
                        }
                        //缓存这一段时间内的灯的状态，保证灯的状态会变化
                        List<float> lightStateList = new List<float> { };
                        for (int i = 0; i < LightList.Count; i++)
                        {
                            lightStateList.Add(LightList[i]);
                        }
                        // Exactly two distinct values in the copy means the light was seen with
                        // two different readings inside the buffer. Once set,
                        // HeadLightCommunicationState is not cleared here.
                        if (lightStateList.Distinct().ToList().ToArray().Length == 2)
                        {
                            SelectedDiagnosisItem.HeadLightCommunicationState = true;
                        }
                        //需要通讯状态和状态都为true时，IsReaded才能设定为正常
                        if (SelectedDiagnosisItem.HeadLightCommunicationState == true && SelectedDiagnosisItem.HeadLightState == true)
                        {
                            // The pass also needs HeadLightState, which this handler never sets,
                            // so step 1 passes only after that flag has been set outside this
                            // handler.
                            SelectedDiagnosisItem.IsReaded = true;//展示正常/异常状态
                            SelectedDiagnosisItem.IsNormal = true;//设定状态为正常
                            SelectedDiagnosisItem.IsFail = false;//设定状态为异常
                        }
                    }
                }
                //实时车速
                if (notifyParsed.ContainsKey("Speed"))
                {
                    // CurrentSpeed is updated for every Speed value, even outside diagnosis. Steps
                    // 3, 5 and 6 also show it on the item.
                    CurrentSpeed = notifyParsed["Speed"];
                    if (SelectedDiagnosisItem.Sort == 3 || SelectedDiagnosisItem.Sort == 5 || SelectedDiagnosisItem.Sort == 6)
                    {
                        if (IsOnDiagnosis)
                        {
                            SelectedDiagnosisItem.CurrentSpeed = CurrentSpeed.ToString();
                            //判定是否达到大于6的速度
                            if (SelectedDiagnosisItem.Sort == 3 && CurrentSpeed > 6)
                            {
                                // Step 3 passes on a speed strictly above 6; for example, 6.5
                                // passes and 6.0 does not.
                                SelectedDiagnosisItem.IsReaded = true;//展示正常/异常状态
                                SelectedDiagnosisItem.IsNormal = true;//设定状态为正常
                                SelectedDiagnosisItem.IsFail = false;//设定状态为异常
                            }
                        }
                    }
                }
                //实时档位
                if (notifyParsed.ContainsKey("Gear") && notifyParsed.ContainsKey("TotalGear"))
                {
                    var currentTransmission = notifyParsed["Gear"];
                    var countGear = notifyParsed["TotalGear"];
                    // CurrentGear is the converter's text for the gear and total gear count, and
                    // it is updated for every event that carries both keys.
                    CurrentGear = OriginalDataToGearConveter.getGearNumber(currentTransmission, countGear);
                    if (SelectedDiagnosisItem.Sort == 2 || SelectedDiagnosisItem.Sort == 5)
                    {
                        if (IsOnDiagnosis)
                        {
                            SelectedDiagnosisItem.CurrentGear = CurrentGear.ToString();
                            //给变化的速度添加40个缓存数量
                            GearList.Add(CurrentGear);
                            // Past 40 entries the first 20 are removed, so the 41st entry leaves a
                            // list of 21.
                            if (GearList.Count > 40)
                            {
                                GearList.RemoveRange(0, 20);
                            }
                            //缓存这一段时间内的速度的值，保证速度会变化
                            List<string> currentGear = new List<string> { };
                            for (int i = 0; i < GearList.Count; i++)
                            {
                                currentGear.Add(GearList[i]);
                            }
                            // Step 2 passes once the buffer holds at least four different gear
                            // texts.
                            if (currentGear.Distinct().ToList().ToArray().Length > 3 && SelectedDiagnosisItem.Sort == 2)
                            {
                                SelectedDiagnosisItem.IsReaded = true;//展示正常/异常状态
                                SelectedDiagnosisItem.IsNormal = true;//设定状态为正常
                                SelectedDiagnosisItem.IsFail = false;//设定状态为异常
                            }
                            // Step 5 passes in the walk gear while the speed is from 1 to 6
                            // inclusive. The speed used is the latest one received, which may come
                            // from an earlier event if this one carried no Speed.
                            if (CurrentGear.Equals("walk") && CurrentSpeed >= 1 && CurrentSpeed <= 6 && SelectedDiagnosisItem.Sort == 5)
                            {
                                SelectedDiagnosisItem.IsReaded = true;//展示正常/异常状态
                                SelectedDiagnosisItem.IsNormal = true;//设定状态为正常
                                SelectedDiagnosisItem.IsFail = false;//设定状态为异常
                            }
                        }
                    }
                }
                //总线制电流
                if (notifyParsed.ContainsKey("Current"))
                {
                    var current = notifyParsed["Current"];
                    if (SelectedDiagnosisItem.Sort == 6 && IsOnDiagnosis)
                    {
                        SelectedDiagnosisItem.RealTimeCurrent = current.ToString();
                        // Step 6 passes only while IsOnTorque is true and the current is above 0
                        // and at most 3; for example, 2.5 passes, while 0 and 3.2 do not.
                        if (IsOnTorque && current > 0 && current <= 3 && SelectedDiagnosisItem.Sort == 6)
                        {
                            SelectedDiagnosisItem.IsReaded = true;//展示正常/异常状态
                            SelectedDiagnosisItem.IsNormal = true;//设定状态为正常
                            SelectedDiagnosisItem.IsFail = false;//设定状态为异常
                        }
                    }
                }
                //实时电压值，0.75 - 5V
                if (notifyParsed.ContainsKey("Voltage"))
                {
                    var currentVoltage = notifyParsed["Voltage"];
                    //骑行中且在诊断中时
                    if (!IsOnTorque && IsOnDiagnosis)
                    {
                        if (SelectedDiagnosisItem.Sort == 4 || SelectedDiagnosisItem.Sort == 6)
                        {
                            SelectedDiagnosisItem.CurrentVoltage = currentVoltage.ToString();
                            // The voltage and cadence blocks run only while IsOnTorque is false,
                            // the opposite of the current check. Step 4 passes on a voltage
                            // strictly between 0.75 and 5; for example, 0.75 itself fails.
                            if (currentVoltage > 0.75 && currentVoltage < 5 && SelectedDiagnosisItem.Sort == 4)
                            {
                                SelectedDiagnosisItem.IsReaded = true;//展示正常/异常状态
                                SelectedDiagnosisItem.IsNormal = true;//设定状态为正常
                                SelectedDiagnosisItem.IsFail = false;//设定状态为异常
                            }
                        }
                    }
                }
                //实时踏频
                if (notifyParsed.ContainsKey("Candence"))
                {
                    var currentCandence = notifyParsed["Candence"];
                    //骑行中且在诊断中时
                    if (!IsOnTorque && IsOnDiagnosis)
                    {
                        if (SelectedDiagnosisItem.Sort == 4 || SelectedDiagnosisItem.Sort == 6)
                        {
                            SelectedDiagnosisItem.CurrentCandence = currentCandence.ToString();
                            if (SelectedDiagnosisItem.Sort == 4)
                            {
                                //给变化的踏频添加40个缓存数量
                                CadenceList.Add(currentCandence);
                                // The cadence buffer is trimmed like the gear buffer: the 41st
                                // sample drops the first 20 and leaves 21.
                                if (CadenceList.Count > 40)
                                {
                                    CadenceList.RemoveRange(0, 20);
                                }
                                //缓存这一段时间内的踏频的值，保证踏频的值会变化
                                if (CadenceList.Count > 6)
                                {
                                    // Neighbours are compared only from 7 samples on.
                                    var sumNum = 0;
                                    var rightNum = 0;
                                    sumNum = CadenceList.Count;
                                    for (var i = 0; i < sumNum - 1; i++)
                                    {
                                        // A pair counts when its values differ by less than 10;
                                        // for example, 60 and 69 count, but 60 and 70 do not.
                                        if (Math.Abs(CadenceList[i] - CadenceList[i + 1]) < 10)
                                        {
                                            rightNum++;
                                        }
                                    }
                                    // This passes only when close pairs make up more than 90% of
                                    // the samples. The divisor is the sample count, while only
                                    // sumNum - 1 pairs are compared, so at least 11 samples are
                                    // needed: 10/11 = 0.91 passes, 9/10 = 0.9 does not.
                                    if (rightNum * 1.0 / sumNum > 0.9 && SelectedDiagnosisItem.Sort == 4)
                                    {
                                        SelectedDiagnosisItem.IsReaded = true;//展示正常/异常状态
                                        SelectedDiagnosisItem.IsNormal = true;//设定状态为正常
                                        SelectedDiagnosisItem.IsFail = false;//设定状态为异常
                                    }
                                }
                            }
                        }
                    }
                }
                //电池背包：满电容量
                if (notifyParsed.ContainsKey("FullChargeCapacity"))
                {
                    // Battery values are copied as text whenever present, whatever the step or
                    // diagnosis state. After them, BatRMFCC is rebuilt on every event as
                    // remaining/full, for example "500/1000", and becomes just "/" when both are
                    // empty.
                    BatBasicInfo.FullChargeCapacity = notifyParsed["FullChargeCapacity"].ToString();
                }
                //电池背包：剩余容量
                if (notifyParsed.ContainsKey("RemainingCapacity"))
                {
                    BatBasicInfo.RemainingCapacity = notifyParsed["RemainingCapacity"].ToString();
                }
                //电池背包：az端soc
                if (notifyParsed.ContainsKey("Asoc"))
                {
                    BatBasicInfo.Asoc = notifyParsed["Asoc"].ToString();
                }
                //电池背包：ez端soc
                if (notifyParsed.ContainsKey("Rsoc"))
                {
                    BatBasicInfo.Rsoc = notifyParsed["Rsoc"].ToString();
                }
                //电池背包：电流
                if (notifyParsed.ContainsKey("BatCurrent"))
                {
                    BatBasicInfo.BatCurrent = notifyParsed["BatCurrent"].ToString();
                }
                //电池背包：总电压
                if (notifyParsed.ContainsKey("NatteryVoltage"))
                {
                    BatBasicInfo.BatteryVoltage = notifyParsed["NatteryVoltage"].ToString();
                }
                //电池背包：接头温度
                if (notifyParsed.ContainsKey("Temperature"))
                {
                    BatBasicInfo.Temperature = notifyParsed["Temperature"].ToString();
                }
                //监听设备信息的返回
                BatRMFCC = BatBasicInfo.RemainingCapacity + "/" + BatBasicInfo.FullChargeCapacity;


                //把总成的读取到的速度限制与胎型也渲染到DeviceBasices集合
                var device = this.DeviceBasices.FirstOrDefault(x => x.Device == DEVICE.BST_DEV_CTL);
                // The local device here is the CTL entry of DeviceBasices, not the packet source
                // used in SystemDiagnosis. Its speed-limit and wheel fields take any values
                // present, in any step.
                if (device != null)
                {
                    if (notifyParsed.ContainsKey("SpeedLimit"))
                    {
                        device.SpeedLimit = notifyParsed["SpeedLimit"].ToString();
                    }
                    if (notifyParsed.ContainsKey("WheelSize"))
                    {
                        device.WheelSize = notifyParsed["WheelSize"].ToString();
                    }
                    if (notifyParsed.ContainsKey("WheelDiam"))
                    {
                        device.WheelDiam = notifyParsed["WheelDiam"].ToString();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// BST工具链接状态改变
        /// </summary>
        /// <param name="status"></param>
        private async void NotifyBstConnect(ElneLia.Common.BST_TOOL_CONNEC_STATUS status)
        {
            //BST工具处于开机，且UI处于主界面的诊断，且处于系统诊断状态
            if (IsOnDiagnosis && status == ElneLia.Common.BST_TOOL_CONNEC_STATUS.BST_TOOL_CONNETING)
            {
                // Runs only while diagnosis is on and the tool reports BST_TOOL_CONNETING. To show
                // the dialog from the main thread, an empty action on the task pool is observed on
                // RxApp.MainThreadScheduler, and its handler awaits OpenDialog.
                Observable.Start(() => { }, RxApp.TaskpoolScheduler).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async x =>
                {
                    await (OpenDialog?.Invoke(this, new BesstEventArgs<Besst.Core.Services.Abstractions.Models.Dialogs.MainDialogModel>(new Core.Services.Abstractions.Models.Dialogs.MainDialogModel()
                    {
                        Identity = "TestBreakDialog",
                        Model = "SystemDiagnosis",
                        IsNeedClose = true
                    })) ?? Task.CompletedTask);
                });

                //退出监听当前灯光状态的CAN数据包解析
                device.canpacketDelegate -= ProcessPacket;
                //释放定时器
                if (_checkCTLVolTimer != null) { _checkCTLVolTimer.Dispose(); }
                // The teardown runs right away, without waiting for the dialog. It matches the
                // stop path of SystemDiagnosis for the handler, timer and counter, but sends no
                // wake-up or mode-switch calls.
                _checkCTLVolTimer = null;
                ctlvolCount = 0;

                // Clearing IsOnDiagnosis also stops the parsed-event handler from scoring steps;
                // only CurrentSpeed, CurrentGear and the battery and CTL values keep updating.
                IsOnDiagnosis = false;
            }
        }

        #region 选择设备列表 - 弹框相关
        /// <summary>
        /// Required by IActivatableViewModel; it has only a getter, so it has to be assigned in a
        /// constructor.
        /// </summary>
        public ViewModelActivator Activator { get; }

        /// <summary>
        /// 展示选择设备列表按钮命令
        /// </summary>
        public ReactiveCommand<Unit, Unit> ShowSelectListCommand { get; }

        /// <summary>
        /// 提交选择
        /// </summary>
        public ICommand CommitSlectedCommand { get; }

        /// <summary>
        /// 取消选择
        /// </summary>
        public ICommand CancelSlectedCommand { get; }

        /// <summary>
        /// 提交选中的项目进入读取设备档案的命令
        /// </summary>
        public ICommand ReadBasicInfoCommand { get; }

        /// <summary>
        /// 读取单个设备的档案的命令
        /// </summary>
        public ICommand ReadSingleInfoCommand { get; }
        #endregion

        #region 选择设备列表 - 系统诊断相关

        /// <summary>
        /// 展示选择设备列表按钮命令
        /// </summary>
        public ReactiveCommand<Unit, Unit> ShowSelectListDiagnosisCommand { get; }


        /// <summary>
        /// 提交选择
        /// </summary>
        public ICommand CommitSlectedDiagnosisCommand { get; }

        /// <summary>
        /// 取消选择
        /// </summary>
        public ICommand CancelSlectedDiagnosisCommand { get; }

        /// <summary>
        /// 启动或关闭系统诊断
        /// </summary>
        public ICommand TestSystemCommand { get; }

        #endregion


        /// <summary>
        /// 跳转至下一步
        /// </summary>
        public ICommand SelectedNextCommand { get; }

        /// <summary>
        /// 设备诊断结果正常
        /// </summary>
        public ReactiveCommand<int, Unit> SelectedItemNormalCommand { get; }

        /// <summary>
        /// 设备诊断结果异常
        /// </summary>
        public ReactiveCommand<int, Unit> SelectedItemAbnormalCommand { get; }
        /// <summary>
        /// 取消诊断
        /// </summary>
        public ReactiveCommand<Unit, Unit> CancelCommand { get; }
    }
}
