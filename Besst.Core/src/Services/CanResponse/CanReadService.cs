/*
 * Reads identity data, voltages, mileage, battery figures and control parameters from a tool box
 * and the devices behind it over CAN, and turns the raw replies into strings, numbers and
 * parameter objects. Each public method builds a request from GetCanRequest, GetCanReadRequest or
 * GetCanWriteRequest and sends it through one of three handlers the service creates for itself. It
 * checks RequestStatus for SUCCESS and then picks bytes out of the reply at fixed offsets.
 * Parameter reads first write a permission frame and pause 50 ms. Most failures are logged and
 * returned as empty strings, zeros or State = false rather than thrown.
 */
using ElneLia;
using ElneLia.Common;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.Models.Enums.CanResponse;
using ElneLia.Utils;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using Besst.Core.Services.CanResponse.CanDataStruct;
using Microsoft.Extensions.Logging;
using System.Collections;
using Besst.Core.Services.CanDataAnalysis.CanResponseEntity;

namespace Besst.Core.Services.CanResponse;
/// <summary>
/// Apart from the logger and the three handlers set in the constructor, the class keeps no state,
/// so each method stands alone and callers decide the order of reads.
/// </summary>
public class CanReadService : ICanReadService
{
  /// <summary>
  /// Sends tool-level commands; only GetBesstInfoAync and GetCTLVoltage go through it, reading
  /// ResponseMessage or OriginalData from its replies.
  /// </summary>
  private readonly HandlerTool _toolHand;
  /// <summary>
  /// Carries every device read; callers pass 500 as the second argument for device identity reads
  /// and 800 for all other reads.
  /// </summary>
  private readonly HandlerCanRead _canHand;
  /// <summary>
  /// Used only to send the GetCanWriteRequest.setPermission frame ahead of parameter reads; no
  /// other data is written by this service.
  /// </summary>
  private readonly HandlerCanWrite _canWriteHand;
  private readonly ILogger _logger;

  /// <summary>
  /// Only the logger is injected; the handlers are built here, so each service instance owns its
  /// own set.
  /// </summary>
  public CanReadService(ILogger logger)
  {
    _logger = logger;
    _toolHand = new HandlerTool();
    _canHand = new HandlerCanRead();
    _canWriteHand = new HandlerCanWrite();
  }
  /// <summary>
  /// 获取VDS盒子中的信息
  /// </summary>
  /// <param name="source"></param>
  /// <param name="target"></param>
  /// <param name="deviceInfo"></param>
  /// <returns></returns>
  public async Task<string> GetBesstInfoAync(DEVICE source, DEVICE target, DeviceInfoEnum deviceInfo)
  {
    var result = string.Empty;
    try
    {
      // Only SN, SoftVer and HardVer select a tool request; source and target play no part in the
      // choice, while GetDeviceInfoAync passes them into its requests.
      var request = deviceInfo switch
      {
        DeviceInfoEnum.SN => GetCanRequest.GetToolRequest.serialNumber(),
        DeviceInfoEnum.SoftVer => GetCanRequest.GetToolRequest.softwareVersion(),
        DeviceInfoEnum.HardVer => GetCanRequest.GetToolRequest.hardwareVersion(),
        _ => null
      };
      // One attempt only, with no retry; the answer comes from ResponseMessage rather than Data,
      // and any non-SUCCESS status or exception leaves the empty string.
      var response = await _toolHand.writeToolCmd(request);
      if (response.RequestStatus == REQUEST_RESULT.SUCCESS)
      {
        result = response.ResponseMessage;
      }

    }
    catch (Exception ex)
    {
      _logger.LogError(ex, "[GetDeviceInfoAync]-read Besst information error");
    }
    return result;
  }
  /// <summary>
  /// Single tool request without retry; a failed read or an exception returns 0.
  /// </summary>
  public async Task<int> GetCTLVoltage()
  {
    int result = 0;
    try
    {
      var request = GetCanRequest.GetToolRequest.getCTLVol();
      var response = await _toolHand.writeToolCmd(request);
      if (response.RequestStatus == REQUEST_RESULT.SUCCESS)
      {
        // Takes characters 8 to 15 of the reply's hex text and converts them to bytes; the first
        // two bytes form a big-endian value, e.g. 0x01 and 0x2C give 1 * 256 + 44 = 300.
        var byteVoltages = MyConverts.HexstrToBytes(response.OriginalData.Substring(8, 8));
        result = byteVoltages[0] * 256 + byteVoltages[1];
      }
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, "[GetDeviceInfoAync]-read Besst information error");
    }
    return result;
  }
  /// <summary>
  /// 获取设备基本信息
  /// </summary>
  /// <param name="source"></param>
  /// <param name="target"></param>
  /// <param name="deviceInfo"></param>
  /// <returns></returns>
  public async Task<string> GetDeviceInfoAync(DEVICE source, DEVICE target, DeviceInfoEnum deviceInfo)
  {
    var result = string.Empty;
    try
    {
      var request = deviceInfo switch
      {
        DeviceInfoEnum.SN => GetCanReadRequest.serialNumber(source, target),
        DeviceInfoEnum.Type => GetCanReadRequest.modelNumber(source, target),
        DeviceInfoEnum.SoftVer => GetCanReadRequest.softwareVersionNumber(source, target),
        DeviceInfoEnum.HardVer => GetCanReadRequest.hardwareVersionNumber(source, target),
        DeviceInfoEnum.IMEI => GetCanReadRequest.IMEI(),
        DeviceInfoEnum.MAC => GetCanReadRequest.MAC(),
        _ => null
      };
      // Makes up to three attempts and keeps the first successful DataParsed; if all three fail
      // the result stays empty.
      for (int i = 0; i < 3; i++)
      {
        var response = await _canHand.readShortLongCmd(request, 500);
        if (response.RequestStatus == REQUEST_RESULT.SUCCESS)
        {
          result = response.DataParsed;
          break;
        }
      }
      // Blocks the calling thread for 200 ms after the loop, whether or not a read succeeded, so
      // each call here takes at least that long, including every field read by
      // ReadDeviceBasicInfo.
      Thread.Sleep(200);
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, "[GetDeviceInfoAync]-read device information error");
    }
    return result;
  }

  public async  Task<string> GetTotalMileageAync()
  {
   var result = string.Empty;
    try
    {
      // Sends the same dataOfHmi_1 request as getODO, but only the first three bytes are used
      // here.
      var request = GetCanReadRequest.dataOfHmi_1();
      var response = await _canHand.readShortLongCmd(request, 800);
      int discarded = 0;
      if (response.RequestStatus == REQUEST_RESULT.SUCCESS)
      {
        var bytes = MyConverts.GetBytes(response.Data, ref discarded);
        // Little-endian 24-bit total: bytes 0x10, 0x27, 0x00 give 16 + 39 * 256 + 0 = 10000,
        // returned as the text "10000", or empty on failure.
        int total = bytes[0] + bytes[1] * 256 + bytes[2] * 256 * 256;
        result = total.ToString();
      }
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, "[GetDeviceInfoAync]-read device totalMileage error");
    }
    return result;
  }


  /// <summary>
  /// 获取蓄电池容量
  /// </summary>
  /// <returns></returns>
  public async Task<Hashtable> GetBatteryInfoAync()
  {
    // Has no try/catch, unlike the other readers, so an exception from a handler or an index past
    // the end of a short reply reaches the caller. A key is added only when its read succeeds, so
    // callers must check that each key exists.
    var batteryInfoData = new Hashtable();
    // arr1to7 is filled from the first two cell replies and arr8to14 from the last two; the fourth
    // value of the 5-8 reply goes into arr8to14[0].
    int[] arr1to7 = new int[7];
    int[] arr8to14 = new int[7];
    //循环次数（x32),最大充电时间（x24),当前充电时间（x24)
    var requestPacket = GetCanReadRequest.chargingInformation();
    var result = await _canHand.readShortLongCmd(requestPacket, 800);
    if (result.RequestStatus == REQUEST_RESULT.SUCCESS)
    {
      var byteVols = MyConverts.HexstrToBytes(result.Data);
      // Each value is a little-endian 16-bit pair; the two intervals are then divided by 24 and
      // floored, e.g. bytes 0x3C, 0x00 give 60 / 24 = 2.
      batteryInfoData.Add("cycleLife", byteVols[0] + byteVols[1] * 256);
      batteryInfoData.Add("maxChargeInterval", (int)Math.Floor((double)(byteVols[2] + byteVols[3] * 256) / 24));
      batteryInfoData.Add("currentChargeInterval", (int)Math.Floor((double)(byteVols[4] + byteVols[5] * 256) / 24));
    }
    //1-4（66020100）
    var batteryCellsInfo = GetCanReadRequest.batteryCellsInformation();
    var result_batteryCellsInfo = await _canHand.readShortLongCmd(batteryCellsInfo, 800);
    if (result_batteryCellsInfo.RequestStatus == REQUEST_RESULT.SUCCESS)
    {
      var byteVols = MyConverts.HexstrToBytes(result_batteryCellsInfo.Data);
      // If this read fails, these four slots stay 0, yet cell1_7 is still added when the next read
      // succeeds.
      arr1to7[0] = byteVols[0] + byteVols[1] * 256;
      arr1to7[1] = byteVols[2] + byteVols[3] * 256;
      arr1to7[2] = byteVols[4] + byteVols[5] * 256;
      arr1to7[3] = byteVols[6] + byteVols[7] * 256;
    }
    //5-8（66020104）
    var batteryCellsInfo_1 = GetCanReadRequest.batteryCellsInformation_1();
    var result_batteryCellsInfo_1 = await _canHand.readShortLongCmd(batteryCellsInfo_1, 800);
    if (result_batteryCellsInfo_1.RequestStatus == REQUEST_RESULT.SUCCESS)
    {
      var byteVols = MyConverts.HexstrToBytes(result_batteryCellsInfo_1.Data);
      arr1to7[4] = byteVols[0] + byteVols[1] * 256;
      arr1to7[5] = byteVols[2] + byteVols[3] * 256;
      arr1to7[6] = byteVols[4] + byteVols[5] * 256;
      arr8to14[0] = byteVols[6] + byteVols[7] * 256;
      // Whether cell1_7 is added depends only on this 5-8 read succeeding.
      batteryInfoData.Add("cell1_7", arr1to7);
    }
    //9-14（66020108）
    var batteryCellsInfo_2 = GetCanReadRequest.batteryCellsInformation_2();
    var result_batteryCellsInfo_2 = await _canHand.readShortLongCmd(batteryCellsInfo_2, 800);
    if (result_batteryCellsInfo_2.RequestStatus == REQUEST_RESULT.SUCCESS)
    {
      var byteVols = MyConverts.HexstrToBytes(result_batteryCellsInfo_2.Data);
      arr8to14[1] = byteVols[0] + byteVols[1] * 256;
      arr8to14[2] = byteVols[2] + byteVols[3] * 256;
      arr8to14[3] = byteVols[4] + byteVols[5] * 256;
      arr8to14[4] = byteVols[6] + byteVols[7] * 256;
      // Whether cell8_14 is added depends only on this read; its first slot is 0 when the 5-8 read
      // failed.
      batteryInfoData.Add("cell8_14", arr8to14);
    }
    return batteryInfoData;
  }

  /// <summary>
  /// 读取设备的基本信息
  /// </summary>
  /// <param name="target"></param>
  /// <returns></returns>
  public async Task<DeviceBasicInfo> ReadDeviceBasicInfo(DEVICE target)
  {
    // Every string starts empty, so a field not reached before an exception comes back empty
    // rather than null; Device records which target was queried.
    DeviceBasicInfo deviceBasicInfo = new DeviceBasicInfo()
    {
      SerialNumber = "",
      SoftwareVersionNumber = "",
      HardwareVersinNumber = "",
      DeviceType = "",
      IOTMAC = "",
      IOTIMEI = "",
      Device = target,
    };
    // Fields are read one after another with DEVICE.TOOL as source; each call retries up to three
    // times and then pauses 200 ms, and a failed field comes back empty without stopping later
    // reads.
    try
    {
      //获取SN
      deviceBasicInfo.SerialNumber = await GetDeviceInfoAync(DEVICE.TOOL, target, DeviceInfoEnum.SN);
      //获取软件版本
      deviceBasicInfo.SoftwareVersionNumber = await GetDeviceInfoAync(DEVICE.TOOL, target, DeviceInfoEnum.SoftVer);
      //获取硬件版本
      deviceBasicInfo.HardwareVersinNumber = await GetDeviceInfoAync(DEVICE.TOOL, target, DeviceInfoEnum.HardVer);
      //获取设备型号
      deviceBasicInfo.DeviceType = await GetDeviceInfoAync(DEVICE.TOOL, target, DeviceInfoEnum.Type);
      // IMEI and MAC are read only for an IOT target; other targets keep the empty defaults.
      if (target == DEVICE.IOT)
      {
        deviceBasicInfo.IOTIMEI = await GetDeviceInfoAync(DEVICE.TOOL, target, DeviceInfoEnum.IMEI);
        deviceBasicInfo.IOTMAC= await GetDeviceInfoAync(DEVICE.TOOL, target, DeviceInfoEnum.MAC);
      }
    }
    catch (Exception ex)
    {
      _logger.LogError("【ReadDeviceBasicInfo】发生错误：" + ex.Message);
    }
    return deviceBasicInfo;
  }
  public async Task<string> ReadDeviceHardVersionInfo(DEVICE target)
  {
    string deviceHardVersionInfoStr = string.Empty;
    try
    {
      // Performs the same HardVer read as ReadDeviceBasicInfo and returns it as plain text, empty
      // on failure.
      deviceHardVersionInfoStr = await GetDeviceInfoAync(DEVICE.TOOL, target, DeviceInfoEnum.HardVer);
    }
    catch (Exception ex)
    {
      _logger.LogError("【ReadDeviceHardVersionInfo】发生错误：" + ex.Message);
    }
    return deviceHardVersionInfoStr;
  }
  public async Task<DeviceBasicInfo> ReadDeviceSoftAndHardVersionInfo(DEVICE target)
  {
    // Only the two version strings are initialised; Device and the other fields keep their type
    // defaults, unlike in ReadDeviceBasicInfo.
    DeviceBasicInfo deviceBasicInfo = new DeviceBasicInfo()
    {
      SoftwareVersionNumber = "",
      HardwareVersinNumber = "",
    };
    // The hardware version is read before the software version here, the reverse of
    // ReadDeviceBasicInfo.
    try
    {
      //获取硬件版本
      deviceBasicInfo.HardwareVersinNumber = await GetDeviceInfoAync(DEVICE.TOOL, target, DeviceInfoEnum.HardVer);
      //获取软件版本
      deviceBasicInfo.SoftwareVersionNumber = await GetDeviceInfoAync(DEVICE.TOOL, target, DeviceInfoEnum.SoftVer);
    }
    catch (Exception ex)
    {
      _logger.LogError("【ReadDeviceSoftAndHardVersionInfo】发生错误：" + ex.Message);
    }
    return deviceBasicInfo;
  }
  /// <summary>
  /// 获取控制参数设定1
  /// </summary>
  /// <param name="permission"></param>
  /// <returns></returns>
  public async Task<ParamSetting1> getParamInfo1(string permission)
  {
    ParamSetting1 paramSetting1 = new ParamSetting1();
    try
    {
      //解锁设置
      var requestLock = GetCanWriteRequest.setPermission(permission);
      // The permission frame is written and the thread paused 50 ms before the read; the write's
      // result is not checked, so a refused permission shows up only as a failed or short read.
      await _canWriteHand.WriteShortFrameData(requestLock, 500);
      Thread.Sleep(50);
      //读取数据
      var request = GetCanReadRequest.getAssitance();
      var response = await _canHand.readShortLongCmd(request, 800);
      int discarded = 0;
      if (response.RequestStatus == REQUEST_RESULT.SUCCESS && response.Data != null)
      {
        // The reply must hold at least 58 bytes because the highest offset read is 57; a shorter
        // reply returns with State false and no fields set.
        var bytes = MyConverts.GetBytes(response.Data, ref discarded);
        //数据解析
        if (bytes.Length < 58)
        {
          paramSetting1.State = false;
          return paramSetting1;
        }
        paramSetting1.State = true;
        paramSetting1.OriginHex = response.Data;
        // Pulse number is at offset 15, sensor type at 13, the nine current levels at 40 to 48 and
        // the nine speed levels at 49 to 57, each one byte widened to int.
        paramSetting1.PulseNum = Convert.ToInt32(bytes[15]);
        paramSetting1.CurrentLevel1 = Convert.ToInt32(bytes[40]);
        paramSetting1.CurrentLevel2 = Convert.ToInt32(bytes[41]);
        paramSetting1.CurrentLevel3 = Convert.ToInt32(bytes[42]);
        paramSetting1.CurrentLevel4 = Convert.ToInt32(bytes[43]);
        paramSetting1.CurrentLevel5 = Convert.ToInt32(bytes[44]);
        paramSetting1.CurrentLevel6 = Convert.ToInt32(bytes[45]);
        paramSetting1.CurrentLevel7 = Convert.ToInt32(bytes[46]);
        paramSetting1.CurrentLevel8 = Convert.ToInt32(bytes[47]);
        paramSetting1.CurrentLevel9 = Convert.ToInt32(bytes[48]);
        paramSetting1.SpeedLevel1 = Convert.ToInt32(bytes[49]);
        paramSetting1.SpeedLevel2 = Convert.ToInt32(bytes[50]);
        paramSetting1.SpeedLevel3 = Convert.ToInt32(bytes[51]);
        paramSetting1.SpeedLevel4 = Convert.ToInt32(bytes[52]);
        paramSetting1.SpeedLevel5 = Convert.ToInt32(bytes[53]);
        paramSetting1.SpeedLevel6 = Convert.ToInt32(bytes[54]);
        paramSetting1.SpeedLevel7 = Convert.ToInt32(bytes[55]);
        paramSetting1.SpeedLevel8 = Convert.ToInt32(bytes[56]);
        paramSetting1.SpeedLevel9 = Convert.ToInt32(bytes[57]);
        paramSetting1.SensorType = Convert.ToInt32(bytes[13]);
      }
      else
      {
        paramSetting1.State = false;
      }
    }
    catch (Exception ex)
    {
      paramSetting1.State = false;
      _logger.LogError(ex, "[getParamInfo1]-read paramsetting1 information error");
    }
    return paramSetting1;
  }

  /// <summary>
  /// 获取控制参数设定2
  /// </summary>
  /// <param name="permission"></param>
  /// <returns></returns>
  public async Task<ParamSetting2> getStartAngleAsync(string permission)
  {
    ParamSetting2 paramSetting2 = new ParamSetting2();
    try
    {
      //解锁设置
      var requestLock = GetCanWriteRequest.setPermission(permission);
      await _canWriteHand.WriteShortFrameData(requestLock, 500);
      Thread.Sleep(50);
      var request = GetCanReadRequest.getStartAngle();
      var response = await _canHand.readShortLongCmd(request, 800);
      int discarded = 0;
      if (response.RequestStatus == REQUEST_RESULT.SUCCESS && response.Data != null)
      {
        // At least 55 bytes are required since offset 54 is read; start angle comes from byte 36
        // and start acceleration from byte 54, each formatted as two hex digits for
        // HexStringToDec.
        var bytes = MyConverts.GetBytes(response.Data, ref discarded);
        //数据解析
        if (bytes.Length < 55)
        {
          paramSetting2.State = false;
          return paramSetting2;
        }
        paramSetting2.StartAngle = MyConverts.HexStringToDec(bytes[36].ToString("X2"));
        paramSetting2.StartAcc = MyConverts.HexStringToDec(bytes[54].ToString("X2"));
        paramSetting2.State = true;
        paramSetting2.OriginHex = response.Data;
      }
      else
      {
        paramSetting2.State = false;
      }
    }
    catch (Exception ex)
    {
      paramSetting2.State = false;
      _logger.LogError(ex, "[getStartAngleAsync]-read paramsetting2 information error");
    }
    return paramSetting2;
  }
  /// <summary>
  /// 获取启动角度的设置值
  /// </summary>
  /// <param name="permission"></param>
  /// <returns></returns>
  public async Task<string> getStartAngleValue(string permission)
  {
    string result = string.Empty;
    try
    {
      //解锁设置
      var requestLock = GetCanWriteRequest.setPermission(permission);
      await _canWriteHand.WriteShortFrameData(requestLock, 500);
      Thread.Sleep(50);
      var request = GetCanReadRequest.getStartAngleValue();
      var response = await _canHand.readShortLongCmd(request, 800);
      int discarded = 0;
      if (response.RequestStatus == REQUEST_RESULT.SUCCESS && response.Data != null)
      {
        var bytes = MyConverts.GetBytes(response.Data, ref discarded);
        // Only an empty reply is rejected here; a one-byte reply makes bytes[1] throw, and the
        // catch then returns empty.
        if (bytes.Length == 0)
        {
          result = string.Empty;
          return result;
        }
        // Joins the first two bytes high byte first, so bytes 0x2C, 0x01 make the hex text "012C"
        // before HexStringToDec.
        result = MyConverts.HexStringToDec(bytes[1].ToString("X2").PadLeft(2, '0') + bytes[0].ToString("X2").PadLeft(2, '0'));
      }
      else
      {
        result = string.Empty;
      }
    }
    catch (Exception ex)
    {
      result = string.Empty;
      _logger.LogError(ex, "[getStartAngleValue]-read getStartAngleValue error");
    }
    return result;
  }

  /// <summary>
  /// 读取ODO
  /// </summary>
  /// <returns></returns>
  public async Task<ODO> getODO()
  {
    ODO odo = new ODO();
    try
    {
      var request = GetCanReadRequest.dataOfHmi_1();
      var response = await _canHand.readShortLongCmd(request, 800);
      int discarded = 0;
      if (response.RequestStatus == REQUEST_RESULT.SUCCESS)
      {
        // State is set true before parsing; if the reply is too short the indexing throws and the
        // catch sets it back to false.
        odo.State = true;
        var bytes = MyConverts.GetBytes(response.Data, ref discarded);
        // Odometer is bytes 0 to 2, trip bytes 3 to 5 and max speed bytes 6 to 7, each
        // little-endian and written high byte first as hex, e.g. 0x10, 0x27, 0x00 become "002710".
        string odoODO_HEXStr = $"{bytes[2].ToString("X2")}{bytes[1].ToString("X2")}{bytes[0].ToString("X2")}";
        string odoTrip_HEXStr = $"{bytes[5].ToString("X2")}{bytes[4].ToString("X2")}{bytes[3].ToString("X2")}";
        string odoMaxSpeed_HEXStr = $"{bytes[7].ToString("X2")}{bytes[6].ToString("X2")}";
        odo.Odometer = MyConverts.HexStringToDec(odoODO_HEXStr);
        odo.Trip = MyConverts.HexStringToDec(odoTrip_HEXStr);
        odo.MaxSpeed = MyConverts.HexStringToDec(odoMaxSpeed_HEXStr);
        odo.OriginHex = response.Data;
      }
      else
      {
        odo.State = false;
      }
    }
    catch (Exception ex)
    {
      odo.State = false;
      _logger.LogError(ex, "[getODO]-read ODO information error");
    }
    return odo;
  }

  /// <summary>
  /// 获取服务里程
  /// </summary>
  public async Task<string> getServiceMile()
  {
    string serviceMileStr = string.Empty;
    try
    {
      // This request names its source and target explicitly, TOOL to POWERTRAIN.
      var request = GetCanReadRequest.hmiServiceMile(DEVICE.TOOL, DEVICE.POWERTRAIN);
      var response = await _canHand.readShortLongCmd(request, 800);
      // Data must be non-empty; a null Data throws on Length and ends up in the catch with an
      // empty result.
      if (response.RequestStatus == REQUEST_RESULT.SUCCESS && response.Data.Length > 0)
      {
        // Works on the hex text directly: characters 2 to 7 are bytes 1 to 3, byte 0 is skipped,
        // and the order is reversed before integer division by 10. Data "00E80300" gives "0003E8"
        // = 1000, then "100".
        string serviceMileHexStr = $"{response.Data.Substring(6, 2)}{response.Data.Substring(4, 2)}{response.Data.Substring(2, 2)}";
        serviceMileStr = (Convert.ToInt64(serviceMileHexStr, 16) / 10).ToString();
      }
      
      return serviceMileStr ;
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, "[getServiceMile]-get ServiceMile information error");
      return serviceMileStr;
    }

  }
  /// <summary>
  /// 获取客户参数设定
  /// </summary>
  /// <returns></returns>
  public async Task<CustomerParamSetting> getCustomerParamter(string permission)
  {
    // Both state flags start false, and the ratio step and upper limit default to 1 and 1000;
    // RatioUpperLimit is overwritten only when the second read parses.
    CustomerParamSetting customerParamSetting = new CustomerParamSetting();
    customerParamSetting.StateCurrentLimit = false;
    customerParamSetting.StateStartAccAndRatio = false;
    customerParamSetting.RatioStepUp= 1;
    customerParamSetting.RatioUpperLimit= 1000;
    try
    {
      //解锁设置
      var requestLock = GetCanWriteRequest.setPermission(permission);
      // The same permission frame is written before each of the two reads and once more at the
      // end, each time followed by a 50 ms pause.
      await _canWriteHand.WriteShortFrameData(requestLock, 500);
      Thread.Sleep(50);
      // Reuses the getAssitance request from getParamInfo1 but keeps only the nine current levels
      // at offsets 40 to 48; a non-SUCCESS reply skips this block and still goes on to the second
      // read.
      var currentLimitValueRequest = GetCanReadRequest.getAssitance();
      var currentLimitValueResult = await _canHand.readShortLongCmd(currentLimitValueRequest, 800);
      int discarded = 0;
      if (currentLimitValueResult.RequestStatus == REQUEST_RESULT.SUCCESS && currentLimitValueResult.Data != null)
      {
        // Requires 57 bytes here, one fewer than getParamInfo1; a short reply returns at once,
        // skipping the second read and the closing permission write.
        var bytes = MyConverts.GetBytes(currentLimitValueResult.Data, ref discarded);
        //数据解析
        if (bytes.Length < 57)
        {
          customerParamSetting.StateCurrentLimit = false;
          return customerParamSetting;
        }
        customerParamSetting.OriginHexCurrent = currentLimitValueResult.Data;
        customerParamSetting.StateCurrentLimit = true;
        customerParamSetting.CurrentLevel1 = Convert.ToInt32(bytes[40]);
        customerParamSetting.CurrentLevel2 = Convert.ToInt32(bytes[41]);
        customerParamSetting.CurrentLevel3 = Convert.ToInt32(bytes[42]);
        customerParamSetting.CurrentLevel4 = Convert.ToInt32(bytes[43]);
        customerParamSetting.CurrentLevel5 = Convert.ToInt32(bytes[44]);
        customerParamSetting.CurrentLevel6 = Convert.ToInt32(bytes[45]);
        customerParamSetting.CurrentLevel7 = Convert.ToInt32(bytes[46]);
        customerParamSetting.CurrentLevel8 = Convert.ToInt32(bytes[47]);
        customerParamSetting.CurrentLevel9 = Convert.ToInt32(bytes[48]);
      }
      //解锁设置
      await _canWriteHand.WriteShortFrameData(requestLock, 500);
      Thread.Sleep(50);
      //读取-启动加速度系数/比例设置
      var startAccAndRatioRequest = GetCanReadRequest.getStartAccelerationAndAssistRatio();
      var startAccAndRatioResult = await _canHand.readShortLongCmd(startAccAndRatioRequest, 800);
      discarded = 0;
      if (startAccAndRatioResult.RequestStatus == REQUEST_RESULT.SUCCESS && startAccAndRatioResult.Data != null)
      {
        // Also requires 57 bytes, and a short reply returns before the closing permission write,
        // with StateCurrentLimit left as the first read set it.
        var bytes = MyConverts.GetBytes(startAccAndRatioResult.Data, ref discarded);
        //数据解析
        if (bytes.Length < 57)
        {
          customerParamSetting.StateStartAccAndRatio = false;
          return customerParamSetting;
        }
        customerParamSetting.OriginHexStartAccAndRatio = startAccAndRatioResult.Data;
        // Start accelerations 1 to 9 are single bytes at offsets 1 to 9, and the hex round trip
        // through Convert.ToByte keeps each byte's value. Assist ratios 1 to 9 and the upper limit
        // are little-endian pairs at offsets 10 to 29, e.g. bytes[10] = 0x64 and bytes[11] = 0x00
        // give "0064" = 100.
        customerParamSetting.StateStartAccAndRatio = true;
        //启动加速度系数1-9
        customerParamSetting.StartAcceleration1 = Convert.ToByte(bytes[1].ToString("X2"), 16);
        customerParamSetting.StartAcceleration2 = Convert.ToByte(bytes[2].ToString("X2"), 16);
        customerParamSetting.StartAcceleration3 = Convert.ToByte(bytes[3].ToString("X2"), 16);
        customerParamSetting.StartAcceleration4 = Convert.ToByte(bytes[4].ToString("X2"), 16);
        customerParamSetting.StartAcceleration5 = Convert.ToByte(bytes[5].ToString("X2"), 16);
        customerParamSetting.StartAcceleration6 = Convert.ToByte(bytes[6].ToString("X2"), 16);
        customerParamSetting.StartAcceleration7 = Convert.ToByte(bytes[7].ToString("X2"), 16);
        customerParamSetting.StartAcceleration8 = Convert.ToByte(bytes[8].ToString("X2"), 16);
        customerParamSetting.StartAcceleration9 = Convert.ToByte(bytes[9].ToString("X2"), 16);
        //助力比例1赋值
        customerParamSetting.AssistRatio1 = Convert.ToUInt16(bytes[11].ToString("X2") + bytes[10].ToString("X2"), 16);
        customerParamSetting.AssistRatio2 = Convert.ToUInt16(bytes[13].ToString("X2") + bytes[12].ToString("X2"), 16);
        customerParamSetting.AssistRatio3 = Convert.ToUInt16(bytes[15].ToString("X2") + bytes[14].ToString("X2"), 16);
        customerParamSetting.AssistRatio4 = Convert.ToUInt16(bytes[17].ToString("X2") + bytes[16].ToString("X2"), 16);
        customerParamSetting.AssistRatio5 = Convert.ToUInt16(bytes[19].ToString("X2") + bytes[18].ToString("X2"), 16);
        customerParamSetting.AssistRatio6 = Convert.ToUInt16(bytes[21].ToString("X2") + bytes[20].ToString("X2"), 16);
        customerParamSetting.AssistRatio7 = Convert.ToUInt16(bytes[23].ToString("X2") + bytes[22].ToString("X2"), 16);
        customerParamSetting.AssistRatio8 = Convert.ToUInt16(bytes[25].ToString("X2") + bytes[24].ToString("X2"), 16);
        customerParamSetting.AssistRatio9 = Convert.ToUInt16(bytes[27].ToString("X2") + bytes[26].ToString("X2"), 16);
        //比例值上限赋值
        customerParamSetting.RatioUpperLimit = Convert.ToUInt16(bytes[29].ToString("X2") + bytes[28].ToString("X2"), 16);
      }
      //解锁设置
      await _canWriteHand.WriteShortFrameData(requestLock, 500);
      Thread.Sleep(50);
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, "[getCustomerParamter]-read CustomerParamter information error");
    }
    return customerParamSetting;
  }

  /// <summary>
  /// 获取Git编号
  /// </summary>
  /// <returns></returns>
  public async Task<string> getGit()
  {
    var gitNum = string.Empty;
    try
    {
      var request = GetCanReadRequest.getGitNum();
      var response = await _canHand.readShortLongCmd(request, 800);
      if (response.RequestStatus == REQUEST_RESULT.SUCCESS)
      {
        // Returns the raw hex Data unparsed, or empty on failure or exception.
        gitNum = response.Data;
      }
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, "[getGit]-read gitNum information error");
    }
    return gitNum;
  }
  
  /// <summary>
  /// 获取电池电芯节数
  /// </summary>
  /// <returns></returns>
  public async Task<int> getBATStrNum()
  {
    int num = 0;
    try
    {
      var request = GetCanReadRequest.batteryStringNum();
      var response = await _canHand.readShortLongCmd(request, 800);
      if (response.RequestStatus == REQUEST_RESULT.SUCCESS)
      {
        // Only the first byte, as two hex characters, is used; it goes through HexStringToDec and
        // Convert.ToInt32, and any failure yields 0.
        num = Convert.ToInt32(MyConverts.HexStringToDec(response.Data.Substring(0, 2)));
      }
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, "[getBATStrNum]-read getBATStrNum information error");
    }
    return num;
  }
  /// <summary>
  /// 读取电芯电压
  /// </summary>
  /// <param name="strNum"></param>
  public async Task<List<int>> getCellVol(string strNum)
  {
    List<int> listData = new List<int>();
    try
    {
      // strNum "1" to "8" selects a cells request with "64" and "02" to "09"; any other string
      // leaves request null, and it is still passed to readShortLongCmd.
      var request = strNum switch
      {
        "1" => GetCanReadRequest.batteryCellsInformation("64", "02"),
        "2" => GetCanReadRequest.batteryCellsInformation("64", "03"),
        "3" => GetCanReadRequest.batteryCellsInformation("64", "04"),
        "4" => GetCanReadRequest.batteryCellsInformation("64", "05"),
        "5" => GetCanReadRequest.batteryCellsInformation("64", "06"),
        "6" => GetCanReadRequest.batteryCellsInformation("64", "07"),
        "7" => GetCanReadRequest.batteryCellsInformation("64", "08"),
        "8" => GetCanReadRequest.batteryCellsInformation("64", "09"),
        _ => null
      };
      var response = await _canHand.readShortLongCmd(request, 800);
      // Four little-endian 16-bit values come from bytes 0 to 7, each joined high byte first as
      // hex, e.g. 0x10, 0x0E become "0E10", before HexStringToDec and Convert.ToInt32. The list
      // stays empty on failure and can be left partly filled if a short reply throws partway.
      if (response.RequestStatus == REQUEST_RESULT.SUCCESS)
      {
        //数据解析
        var byteVols = MyConverts.HexstrToBytes(response.Data);
        //1.
        listData.Add(Convert.ToInt32(MyConverts.HexStringToDec(MyConverts.ByteToHexString(byteVols[1]) + MyConverts.ByteToHexString(byteVols[0]))));
        //2.
        listData.Add(Convert.ToInt32(MyConverts.HexStringToDec(MyConverts.ByteToHexString(byteVols[3]) + MyConverts.ByteToHexString(byteVols[2]))));
        //3.
        listData.Add(Convert.ToInt32(MyConverts.HexStringToDec(MyConverts.ByteToHexString(byteVols[5]) + MyConverts.ByteToHexString(byteVols[4]))));
        //4.
        listData.Add(Convert.ToInt32(MyConverts.HexStringToDec(MyConverts.ByteToHexString(byteVols[7]) + MyConverts.ByteToHexString(byteVols[6]))));
      }
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, "[getCellVol]-read getCellVol information error");
    }
    return listData;
  }
}
