/*
 * Each public setter builds its payload as hex text and sends it through one shared
 * HandlerCanWrite. Most go as short frames; the parameter blocks go as long frames. Block writes
 * take the hex last read, patch bytes in place and send the whole block. The SetResult variants
 * return the new hex on success, so the caller can use it as the next base. The && chains stop at
 * the first refused step, so later writes are never sent after a refusal.
 */
using ElneLia;
using ElneLia.BasePacket;
using ElneLia.Common;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.CanDataAnalysis.CanResponseEntity;
using Besst.Core.Services.CanResponse.CanDataStruct;

namespace Besst.Core.Services.CanResponse;
/// <summary>
/// Writes to the bike's nodes. Each payload mirrors CanReadService's read layout of the same code and
/// subcode, so what is written reads back; the blocks are the read block with the new values put in.
/// Protected writes first send the permission code and stop when it is refused.
/// </summary>
public class CanWriteService : ICanWriteService
{
  /// <summary>
  /// One handler serves every write of this service.
  /// </summary>
  private readonly HandlerCanWrite _canWriteHand = new HandlerCanWrite();

  /// <summary>A write is taken when the node answers 01.</summary>
  private async Task<bool> write(RequsetPacket request, bool isLong = false)
  {
    // Long frames get 800 and short frames 500 as the handler's second argument.
    var response = isLong ? await _canWriteHand.WriteLongFrameData(request, 800) : await _canWriteHand.WriteShortFrameData(request, 500);
    // A transport success alone is not enough; the reply data must be exactly "01".
    return response.RequestStatus == REQUEST_RESULT.SUCCESS && response.Data == "01";
  }

  /// <summary>
  /// Hex of the value's first bytes in BitConverter's order, which is little-endian on common
  /// hosts, e.g. le(1000, 3): 1000 is 0x0003E8, giving bytes E8 03 00 and the text "E80300".
  /// </summary>
  private static string le(int value, int bytes) => Convert.ToHexString(BitConverter.GetBytes(value), 0, bytes);

  /// <summary>
  /// data must be a decimal integer, or int.Parse throws; only its low three bytes are sent.
  /// </summary>
  public Task<bool> setODO(string data) => write(GetCanWriteRequest.setCountMile(le(int.Parse(data), 3)));

  public Task<bool> setBindCard() => write(GetCanWriteRequest.blindCard("01"));

  /// <summary>
  /// A 00 byte and then the mileage in 3 bytes, e.g. 5000 gives "00881300".
  /// </summary>
  public Task<bool> setClearService(int mainMile) => write(GetCanWriteRequest.setServiceThreshold("00" + le(mainMile, 3)));

  public async Task<bool> setWheel(string speedLimit, string wheelDiam, string wheelSize, string permission)
  {
    // The diameter in tenths, e.g. "27.5" gives 275.
    var diam = (int)Math.Round(double.Parse(wheelDiam) * 10);
    // Three 2-byte fields. The first is the rounded speed limit. The second is the diameter, with
    // whole units shifted up 4 bits and the tenth in the low nibble, e.g. 275 gives 27<<4|5 = 437
    // = 0x1B5, sent as "B501". The third is the rounded wheel size.
    var payload = le((int)Math.Round(double.Parse(speedLimit)), 2) + le(diam / 10 << 4 | diam % 10, 2) + le((int)Math.Round(double.Parse(wheelSize)), 2);
    return await setPermission(permission) && await write(GetCanWriteRequest.setWheel(payload));
  }

  public async Task<SetResult> setParam1(string originHex, ParamSetting1 paramSetting1, string permission)
  {
    var p = paramSetting1;
    var hex = putLevels(originHex, new[] { p.CurrentLevel1, p.CurrentLevel2, p.CurrentLevel3, p.CurrentLevel4, p.CurrentLevel5, p.CurrentLevel6, p.CurrentLevel7, p.CurrentLevel8, p.CurrentLevel9,
      p.SpeedLevel1, p.SpeedLevel2, p.SpeedLevel3, p.SpeedLevel4, p.SpeedLevel5, p.SpeedLevel6, p.SpeedLevel7, p.SpeedLevel8, p.SpeedLevel9 });
    var ok = await setPermission(permission) && await write(GetCanWriteRequest.setAssitance(hex), true);
    // On failure the caller gets its own hex back, so a refused write leaves its base unchanged.
    return new SetResult { IsSuccess = ok, OriginHex = ok ? hex : originHex };
  }

  /// <summary>Block 60/11 with bytes 40 on (currents 1-9, then speeds 1-9) replaced.</summary>
  private static string putLevels(string originHex, int[] levels)
  {
    // originHex must be even-length hex of at least 40 + levels.Length bytes (58 for setParam1); a
    // shorter block throws when indexed.
    var block = Convert.FromHexString(originHex);
    // The byte cast keeps only the low 8 bits, e.g. 300 becomes 44.
    for (int i = 0; i < levels.Length; i++) block[40 + i] = (byte)levels[i];
    return Convert.ToHexString(block);
  }

  public async Task<bool> setParam2(string originHex, ParamSetting2 paramSetting2, double startupAngleConversion, bool IsIndependentControl, string permission)
  {
    var block = Convert.FromHexString(originHex);
    int angle = int.Parse(paramSetting2.StartAngle);
    // The angle is scaled by the conversion factor and rounded into one byte, e.g. 30 x 1.5 = 45.
    block[36] = (byte)Math.Round(angle * startupAngleConversion);
    // StartAcc must parse as 0-255, or byte.Parse throws.
    block[54] = byte.Parse(paramSetting2.StartAcc);
    // Three steps run in order: permission, then the patched block as a long frame, then the
    // unscaled angle as 2 bytes in a short frame, e.g. 30 sends "1E00".
    return await setPermission(permission) && await write(GetCanWriteRequest.setStartAngle(Convert.ToHexString(block)), true)
      && await write(GetCanWriteRequest.setStartAngleValue(le(angle, 2)));
  }

  public async Task<SetResult> setCustomerParam(string originHexCurrent, string originHexStartAccAndRatio, CustomerParamSetting paramSetting, string permission)
  {
    var p = paramSetting;
    // Only the nine currents go in, at bytes 40-48; the speed bytes of this block stay as read.
    var current = putLevels(originHexCurrent, new[] { p.CurrentLevel1, p.CurrentLevel2, p.CurrentLevel3, p.CurrentLevel4, p.CurrentLevel5, p.CurrentLevel6, p.CurrentLevel7, p.CurrentLevel8, p.CurrentLevel9 });
    // The second block keeps byte 0. The accelerations go at bytes 1-9 and ten 16-bit ratios at
    // bytes 10-29, so the block needs at least 30 bytes.
    var block = Convert.FromHexString(originHexStartAccAndRatio);
    int[] accs = { p.StartAcceleration1, p.StartAcceleration2, p.StartAcceleration3, p.StartAcceleration4, p.StartAcceleration5, p.StartAcceleration6, p.StartAcceleration7, p.StartAcceleration8, p.StartAcceleration9 };
    int[] ratios = { p.AssistRatio1, p.AssistRatio2, p.AssistRatio3, p.AssistRatio4, p.AssistRatio5, p.AssistRatio6, p.AssistRatio7, p.AssistRatio8, p.AssistRatio9, p.RatioUpperLimit };
    for (int i = 0; i < 9; i++) block[1 + i] = (byte)accs[i];
    // Each ratio is written as 2 bytes in machine order, e.g. 500 writes F4 01 on a little-endian
    // host.
    for (int i = 0; i < 10; i++) BitConverter.GetBytes((ushort)ratios[i]).CopyTo(block, 10 + 2 * i);
    // The current block goes first; if it is refused, the acceleration block is not sent.
    var ok = await setPermission(permission) && await write(GetCanWriteRequest.setAssitance(current), true)
      && await write(GetCanWriteRequest.setStartAccAndRatio(Convert.ToHexString(block)), true);
    // Only the current block's hex is returned; the patched second block is not.
    return new SetResult { IsSuccess = ok, OriginHex = ok ? current : originHexCurrent };
  }

  public Task<bool> setTorqueCalib() => write(GetCanWriteRequest.torqueCalib("01"));

  public Task<bool> setControllerCalib() => write(GetCanWriteRequest.posCalib("01"));

  /// <summary>Back to the display's default password.</summary>
  public Task<bool> resetPassWord() => resetPassWord("0000");

  /// <summary>The 4 digits go as 2 BCD bytes.</summary>
  public Task<bool> resetPassWord(string password) => write(GetCanWriteRequest.resetPassword(password));

  public Task<bool> resetParam(string data) => write(GetCanWriteRequest.resetParam(data));

  /// <summary>
  /// Sends the permission code; the protected setters call it first and stop when it returns false.
  /// </summary>
  public Task<bool> setPermission(string data) => write(GetCanWriteRequest.setPermission(data));
}
