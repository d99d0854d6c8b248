/*
 * Writes and prepares the motor parameter page exchanged with the controller over CAN. SetParam1
 * fills in hidden speed-limit and assist-power levels, records any edit and writes the nine-level
 * block. GetStartAngleAsync reads the startup angle and response time and stores the packet that
 * SetParam2 later sends back. ReadRateLimitingXml builds the selectable speed limits from a config
 * file, capped by the current maximum, and AdjustRateLimitingAsync raises or restores that cap for
 * a user. The two Init methods zero the shown values before a fresh read, and
 * InitParameterSettingForRead expects ReadStartupAngleAndResponseTime to have created its two
 * objects first.
 */
using Avalonia.Threading;
using ElneLia;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Besst.Core.Services.Abstractions.Models.Users;
using Besst.Core.Services.CanResponse;
using Besst.Core.Services.CanResponse.CanDataStruct;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Besst.Core.ViewModels.Implementations.MainWindow.ParameterSettings
{
    public partial class ParameterSettingViewModel
        : ViewModelBase
        , IParameterSettingViewModel
    {
        #region set parameter

        /// <summary>
        /// 参数设置1（限速、加助力比例）
        /// </summary>
        public async Task<bool> SetParam1(string sn, CancellationToken ct = default)
        {
            bool isSuccess;
            try
            {
                // Cancellation is checked only here, before any work; once past this point the
                // record save and the device write run to completion.
                if (ct.IsCancellationRequested)
                {
                    return false;
                }
                // Packet from the last read or successful write; it goes to the writer alongside
                // the new values and is replaced by the returned packet on success.
                string originHex = _paramSetting1.OriginHex;

                // regain the speed limit level
                List<SpeedLimit> speedLimits = SpeedLimits.ToList();
                // Only levels with IsShow set are edited by the user; each hidden level lying
                // between two shown ones is filled below by straight-line interpolation.
                int speedLimitsCount = SpeedLimits == null ? 0 : SpeedLimits.Where(x => x.IsShow).Count();
                if (speedLimitsCount > 0)
                {
                    List<SpeedLimit> showSpeedLimits = speedLimits.Where(x => x.IsShow).ToList();

                    // Index is 1-based, since level j is written to SpeedLimits[j - 1]; the first
                    // shown level is measured from an implicit level 0 whose value is 0.
                    for (int i = 0; i < speedLimitsCount; i++)
                    {
                        int currentIndex = showSpeedLimits[i].Index;

                        int prevIndex = i == 0 ? 0 : showSpeedLimits[i - 1].Index;

                        // Example: shown levels Index 1 = 10 and Index 4 = 25 give total 15,
                        // indexGap 3 and consGap 5, so levels 2 and 3 become 15 and 20. Integer
                        // division drops the remainder: 10 to 21 over a gap of 3 steps by 3,
                        // giving 13 and 16. Levels after the last shown one are not touched.
                        if ((currentIndex - prevIndex) > 1)
                        {
                            // regain the current speed value
                            int currentSpeedValue = showSpeedLimits[i].Value;

                            int prevSpeedValue = i == 0 ? 0 : showSpeedLimits[i - 1].Value;

                            int total = currentSpeedValue - prevSpeedValue;
                            int indexGap = currentIndex - prevIndex;
                            int consGap = total / indexGap;

                            int num = 1;
                            for (int j = prevIndex + 1; j < currentIndex; j++)
                            {
                                int noCurrentSpeedValue = prevSpeedValue + num * consGap;
                                num++;
                                SpeedLimits[j - 1].Value = noCurrentSpeedValue;
                            }
                        }
                    }
                }

                // regain the assist power level
                List<AssistPower> assistPowers = AssistPowers.ToList();
                int assistPowersCount = AssistPowers == null ? 0 : AssistPowers.Where(x => x.IsShow).Count();
                if (assistPowersCount > 0)
                {
                    List<AssistPower> showAssistPowers = assistPowers.Where(x => x.IsShow).ToList();

                    for (int i = 0; i < assistPowersCount; i++)
                    {
                        int currentIndex = showAssistPowers[i].Index;

                        int prevIndex = i == 0 ? 0 : showAssistPowers[i - 1].Index;

                        if ((currentIndex - prevIndex) > 1)
                        {
                            // regain the current assist power value
                            int currentAssistPowerValue = showAssistPowers[i].Value;

                            int prevAssistPowerValue = i == 0 ? 0 : showAssistPowers[i - 1].Value;

                            int total = currentAssistPowerValue - prevAssistPowerValue;
                            int indexGap = currentIndex - prevIndex;
                            int consGap = total / indexGap;

                            int num = 1;
                            for (int j = prevIndex + 1; j < currentIndex; j++)
                            {
                                // Same interpolation as the speed levels, but each filled value is
                                // clamped to that level's Max before it is stored, and the
                                // fraction of Max is cut off by the cast.
                                double currentMax = AssistPowers[j - 1].Max;
                                int noCurrentAssistPowerValue = prevAssistPowerValue + num * consGap;
                                if (noCurrentAssistPowerValue > currentMax)
                                {
                                    noCurrentAssistPowerValue = (int)currentMax;
                                }
                                num++;
                                AssistPowers[j - 1].Value = noCurrentAssistPowerValue;
                            }
                        }
                    }
                }


                // The packet holds nine levels of each kind; a missing position is sent as 0 and
                // any level beyond the ninth is not sent.
                ParamSetting1 paramSetting1 = new ParamSetting1
                {
                    SpeedLevel1 = SpeedLimits.Count > 0 ? SpeedLimits[0].Value : 0,
                    SpeedLevel2 = SpeedLimits.Count > 1 ? SpeedLimits[1].Value : 0,
                    SpeedLevel3 = SpeedLimits.Count > 2 ? SpeedLimits[2].Value : 0,
                    SpeedLevel4 = SpeedLimits.Count > 3 ? SpeedLimits[3].Value : 0,
                    SpeedLevel5 = SpeedLimits.Count > 4 ? SpeedLimits[4].Value : 0,
                    SpeedLevel6 = SpeedLimits.Count > 5 ? SpeedLimits[5].Value : 0,
                    SpeedLevel7 = SpeedLimits.Count > 6 ? SpeedLimits[6].Value : 0,
                    SpeedLevel8 = SpeedLimits.Count > 7 ? SpeedLimits[7].Value : 0,
                    SpeedLevel9 = SpeedLimits.Count > 8 ? SpeedLimits[8].Value : 0,
                    CurrentLevel1 = AssistPowers.Count > 0 ? AssistPowers[0].Value : 0,
                    CurrentLevel2 = AssistPowers.Count > 1 ? AssistPowers[1].Value : 0,
                    CurrentLevel3 = AssistPowers.Count > 2 ? AssistPowers[2].Value : 0,
                    CurrentLevel4 = AssistPowers.Count > 3 ? AssistPowers[3].Value : 0,
                    CurrentLevel5 = AssistPowers.Count > 4 ? AssistPowers[4].Value : 0,
                    CurrentLevel6 = AssistPowers.Count > 5 ? AssistPowers[5].Value : 0,
                    CurrentLevel7 = AssistPowers.Count > 6 ? AssistPowers[6].Value : 0,
                    CurrentLevel8 = AssistPowers.Count > 7 ? AssistPowers[7].Value : 0,
                    CurrentLevel9 = AssistPowers.Count > 8 ? AssistPowers[8].Value : 0
                };

                // Counted after interpolation, so a hidden level whose filled-in value differs
                // from its OldValue also counts as an edit and appears in the record.
                int modifiedSpeedLimitsCount = SpeedLimits.Where(x => x.Value != x.OldValue).Count();
                int modifiedAssistPowersCount = AssistPowers.Where(x => x.Value != x.OldValue).Count();
                if (modifiedSpeedLimitsCount > 0 || modifiedAssistPowersCount > 0)
                {
                    ObjectRecordLog log = new ObjectRecordLog() { SN = sn, Type = ObjectRecordType.EDIT };

                    // The record JSON has an old and a new object keyed SpeedLimit1..n and
                    // AssistPower1..n, listing every level whether it changed or not.
                    JObject obj = new JObject();

                    obj["old"] = new JObject();
                    for (int i = 0; i < SpeedLimits.Count; i++)
                    {
                        SpeedLimit speedLimit = SpeedLimits[i];
                        obj["old"][$"SpeedLimit{i + 1}"] = speedLimit.OldValue;
                    }
                    for (int i = 0; i < AssistPowers.Count; i++)
                    {
                        AssistPower assistPower = AssistPowers[i];
                        obj["old"][$"AssistPower{i + 1}"] = assistPower.OldValue;
                    }

                    obj["new"] = new JObject();
                    for (int i = 0; i < SpeedLimits.Count; i++)
                    {
                        SpeedLimit speedLimit = SpeedLimits[i];
                        obj["new"][$"SpeedLimit{i + 1}"] = speedLimit.Value;
                    }
                    for (int i = 0; i < AssistPowers.Count; i++)
                    {
                        AssistPower assistPower = AssistPowers[i];
                        obj["new"][$"AssistPower{i + 1}"] = assistPower.Value;
                    }

                    log.Data = obj.ToString();

                    // The edit record is saved before the device write, so it exists whether or
                    // not the write succeeds.
                    await _appSession.SaveObjectRecord(log);
                }

                ElneLia.BasePacket.SetResult result = await _canWriteService.setParam1(originHex, paramSetting1, "BF02");
                isSuccess = result.IsSuccess;
                if (isSuccess)
                {
                    // Keeping the returned packet makes the next write start from the packet just
                    // sent, and the customer parameter gets the same packet when present; OldValue
                    // is not refreshed here.
                    _paramSetting1.OriginHex = result.OriginHex;
                    _customerParameter?.OriginHexCurrent = result.OriginHex;
                }
            }
            catch (Exception ex)
            {
                // Any exception, from the collections, the record save or the write, is logged and
                // reported as false instead of being thrown.
                _logger.LogError("【SetParam1】Error：" + ex.Message);
                isSuccess = false;
            }
            return isSuccess;
        }

        public Task<bool> InitParameterSettingForRead()
        {
            // Runs synchronously and hands back an already completed task.
            bool result = true;
            try
            {
                for (int i = 0; i < SpeedLimits.Count; i++)
                {
                    SpeedLimits[i].Value = 0;
                }
                for (int i = 0; i < AssistPowers.Count; i++)
                {
                    AssistPowers[i].Value = 0;
                }

                // 1 is the Min of both objects as ReadStartupAngleAndResponseTime builds them; if
                // they do not exist yet this access throws and the method returns false.
                StartupAngle.Value = 1;
                ResponseTime.Value = 1;

                if (WheelSizes.Count > 0)
                {
                    // Falls back to the first wheel size and, when it has circumference options,
                    // to the first of them, with the smallest and largest by Value as bounds and
                    // HandInput cleared.
                    SelectedWheelSize = WheelSizes.FirstOrDefault();
                    if (WheelSizeCircumferenceDic.ContainsKey(SelectedWheelSize))
                    {
                        ObservableCollection<Circumference> circumferences = WheelSizeCircumferenceDic[SelectedWheelSize];
                        Circumference firstCircumference = circumferences.FirstOrDefault();
                        SelectedCircumference = firstCircumference;
                        CircumferenceMin = circumferences.OrderBy(x => x.Value).FirstOrDefault();
                        CircumferenceMax = circumferences.OrderByDescending(x => x.Value).FirstOrDefault();
                        HandInput = "";
                    }
                }
                if (RateLimitings.Count > 0)
                {
                    // -999 marks that no speed limit is known; otherwise the option with an equal
                    // Value is selected, which is null when none matches.
                    if (_speedLimit != -999f)
                    {
                        SelectedRateLimiting = RateLimitings.FirstOrDefault(x => x.Value == _speedLimit);
                    }
                    else
                    {
                        SelectedRateLimiting = RateLimitings.FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("【InitParameterSettingForRead】Error：" + ex.Message);
                result = false;
            }
            return Task.FromResult(result);
        }

        public void ReadStartupAngleAndResponseTime()
        {
            // Both objects are replaced rather than reset, so anything still holding the earlier
            // instances does not see these values. The startup angle ranges 1 to 100, the response
            // time 1 to 8.
            StartupAngle = new AssistPower()
            {
                Min = 1,
                Max = 100,
                Value = 1
            };
            ResponseTime = new AssistPower()
            {
                Min = 1,
                Max = 8,
                Value = 1
            };
        }

        public async Task<bool> GetStartAngleAsync(CancellationToken ct = default)
        {
            bool isSuccess = false;
            try
            {
                // The read itself takes no token; cancellation is checked only after it returns,
                // and a cancelled or failed read leaves _paramSetting2 and both shown values
                // unchanged.
                ParamSetting2 paramSetting2 = await _canReadService.getStartAngleAsync("BF02");

                if (ct.IsCancellationRequested)
                {
                    return isSuccess;
                }

                if (!paramSetting2.State)
                {
                    return isSuccess;
                }

                // Stored so that SetParam2 can send this packet's OriginHex back to the writer.
                _paramSetting2 = paramSetting2;

                // An unparsable StartAngle becomes 0; the raw value is scaled down by
                // StartupAngleConversion before it is shown.
                int.TryParse(paramSetting2.StartAngle, out int startupAngleValue);
                startupAngleValue = Convert.ToInt32(startupAngleValue / StartupAngleConversion);

                // A non-empty result from this second read replaces the converted value; a
                // non-numeric one makes Convert.ToInt32 throw, and the method returns false.
                string startupAngleValueTemp = await _canReadService.getStartAngleValue("BF02");
                if (!string.IsNullOrEmpty(startupAngleValueTemp))
                {
                    startupAngleValue = Convert.ToInt32(startupAngleValueTemp);
                }

                // Setting OldValue as well means SetParam2 sees no change and writes no record
                // until the user edits.
                StartupAngle.Value = startupAngleValue;
                StartupAngle.OldValue = startupAngleValue;

                // StartAcc is shown as the response time without conversion; an unparsable value
                // becomes 0.
                int.TryParse(paramSetting2.StartAcc, out int responseTimeValue);

                ResponseTime.Value = responseTimeValue;
                ResponseTime.OldValue = responseTimeValue;

                isSuccess = true;
            }
            catch (Exception ex)
            {
                _logger.LogError("【GetStartAngleAsync】Error：" + ex.Message);
                isSuccess = false;
            }
            return isSuccess;
        }

        public async Task<bool> SetParam2(string sn, CancellationToken ct = default)
        {
            bool isSuccess;
            try
            {
                if (ct.IsCancellationRequested)
                {
                    return false;
                }
                // Comes from the packet stored by the last successful GetStartAngleAsync.
                string originHex = _paramSetting2.OriginHex;

                string responseTime = ResponseTime.Value.ToString();
                string startupAngle = StartupAngle.Value.ToString();

                string oldResponseTime = ResponseTime.OldValue.ToString();
                string oldStartupAngle = StartupAngle.OldValue.ToString();

                ParamSetting2 paramSetting2 = new ParamSetting2 { StartAcc = responseTime, StartAngle = startupAngle };

                // A change is detected by comparing the integer values as strings, and the record
                // stores them as strings too.
                if (responseTime != oldResponseTime || startupAngle != oldStartupAngle)
                {
                    ObjectRecordLog log = new ObjectRecordLog() { SN = sn, Type = ObjectRecordType.EDIT };

                    JObject obj = new JObject();

                    obj["old"] = new JObject();
                    obj["old"]["ResponseTime"] = oldResponseTime;
                    obj["old"]["StartupAngle"] = oldStartupAngle;

                    obj["new"] = new JObject();
                    obj["new"]["ResponseTime"] = responseTime;
                    obj["new"]["StartupAngle"] = startupAngle;

                    log.Data = obj.ToString();

                    await _appSession.SaveObjectRecord(log);
                }

                // The writer gets the shown angle together with StartupAngleConversion and
                // IsShowIndependentControl. Unlike SetParam1, neither the stored packet nor
                // OldValue is refreshed after a successful write.
                isSuccess = await _canWriteService.setParam2(originHex, paramSetting2, StartupAngleConversion, IsShowIndependentControl, "BF02");
            }
            catch (Exception ex)
            {
                _logger.LogError("【SetParam2】Error：" + ex.Message);
                isSuccess = false;
            }
            return isSuccess;
        }

        public void ReadRateLimitingXml()
        {
            try
            {
                // The value to select is captured before the list is rebuilt.
                float value = _speedLimit;
                if (RateLimitings == null)
                {
                    RateLimitings = new ObservableCollection<RateLimiting>();
                }

                // When the file is missing, RateLimitings stays as it was and the selection is not
                // changed.
                string fullPath = AppDomain.CurrentDomain.BaseDirectory + "ConfigFiles/ParameterSetting/RateLimiting-en.xml";

                if (!File.Exists(fullPath))
                {
                    return;
                }

                XmlDocument doc = new XmlDocument();
                doc.Load(fullPath);
                // The root element must be RateLimiting; a missing root or item list throws and is
                // only logged.
                XmlNodeList nodeList = doc.SelectSingleNode("RateLimiting")!.SelectNodes("Item")!;

                foreach (XmlNode item in nodeList)
                {
                    XmlElement node = (XmlElement)item;
                    float.TryParse(node.GetAttribute("Index").ToString(), out float index);
                    // An unparsable Value reads as 0, the same as an explicit zero speed.
                    float.TryParse(node.GetAttribute("Value").ToString(), out float speed);

                    string name = node.GetAttribute("Name").ToString();

                    // A zero speed gets a localized name and Index float.MaxValue so it sorts
                    // after every numeric limit; other speeds are named with the invariant
                    // culture, so 25.5 never shows as 25,5.
                    RateLimiting rateLimiting = new RateLimiting
                    {
                        Index = (speed == 0f) ? float.MaxValue : speed,
                        Value = speed,
                        Name = (speed == 0f) ? _resource.GetString(_textZeroSpeed) : speed.ToString(CultureInfo.InvariantCulture),
                        IsValid = true
                    };

                    // Limits above the current cap are skipped, and a speed already listed is not
                    // added again, so repeated calls never duplicate an entry.
                    if (speed <= _currentMaxRateLimiting && RateLimitings.FirstOrDefault(x => x.Value == speed) == null)
                    {
                        RateLimitings.Add(rateLimiting);
                    }
                }

                // Sorting builds a new collection and assigns it, so the instance is replaced
                // rather than reordered in place.
                RateLimitings = new ObservableCollection<RateLimiting>(RateLimitings.OrderBy(x => x.Index).ToList());

                if (RateLimitings.Count > 0)
                {
                    if (value != -999f)
                    {
                        SelectedRateLimiting = RateLimitings.FirstOrDefault(x => x.Value == value);
                    }
                    else
                    {
                        SelectedRateLimiting = RateLimitings.FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("【ReadRateLimitingXml】Error：" + ex.Message);
            }
        }

        public async Task AdjustRateLimitingAsync(string userName, bool reset = false)
        {
            // Reset drops the per-user cap: the original maximum returns and each limit added by
            // an earlier raise is removed, except the one currently selected so the selection
            // stays in the list; that one is then no longer tracked.
            if (reset)
            {
                _inRateLimitingWhitelists = false;
                _currentMaxRateLimiting = PrimitiveMaxRateLimiting;
                _adjustRateLimitings.ForEach((RateLimiting addedRateLimiting) =>
                {
                    if (SelectedRateLimiting != addedRateLimiting)
                    {
                        RateLimitings.Remove(addedRateLimiting);
                    }
                    return;
                });
                _adjustRateLimitings.Clear();
            }
            else
            {
                // A failed request, a non-integer answer or a value of 0 or less leaves the cap,
                // the flag and the list unchanged.
                ParameterRemoteResult<string> result = await _parameterSettingService.GetUpperRateLimitingAsync(userName);
                if (result.Success && int.TryParse(result.Data, out int maxRateLimiting) && maxRateLimiting > 0)
                {
                    _inRateLimitingWhitelists = true;
                    _currentMaxRateLimiting = maxRateLimiting;
                    ObservableCollection<RateLimiting> rateLimitingTemp = RateLimitings;
                    // The scan starts at the smaller of the last listed Value and the original
                    // maximum. Example: with 15, 20 and 25 listed, an original maximum of 25 and a
                    // user cap of 30, entries 26 through 30 are added. An empty list makes this
                    // indexer throw, and nothing here catches it.
                    int minRateLimiting = (int)Math.Min(rateLimitingTemp[rateLimitingTemp.Count - 1].Value, PrimitiveMaxRateLimiting);
                    bool anyAdded = false;
                    for (int i = minRateLimiting; i <= _currentMaxRateLimiting; i++)
                    {
                        if (RateLimitings.FirstOrDefault(x => x.Value.Equals(i)) == null)
                        {
                            RateLimiting rateLimiting = new RateLimiting
                            {
                                Index = (i == 0) ? float.MaxValue : i,
                                Value = i,
                                Name = i.ToString(),
                                IsValid = true
                            };
                            // Each added entry is tracked so a later reset can remove it again.
                            _adjustRateLimitings.Add(rateLimiting);
                            RateLimitings.Add(rateLimiting);
                            anyAdded = true;
                        }
                    }
                    // Re-sorted only when something was added; this also replaces the collection
                    // instance.
                    if (anyAdded)
                    {
                        RateLimitings = new ObservableCollection<RateLimiting>(RateLimitings.OrderBy(x => x.Index).ToList());
                    }
                }
            }
        }

        public Task<bool> InitCustomerParamForRead()

        {
            // Zeroes assist ratio, start acceleration and assist power and falls back to the first
            // wheel size the same way InitParameterSettingForRead does; startup angle, response
            // time and rate limiting are left alone.
            bool result = true;
            try
            {
                for (int i = 0; i < AssistRatioes.Count; i++)
                {
                    AssistRatioes[i].Value = 0;
                }
                for (int i = 0; i < StartAccelerationes.Count; i++)
                {
                    StartAccelerationes[i].Value = 0;
                }
                for (int i = 0; i < AssistPowers.Count; i++)
                {
                    AssistPowers[i].Value = 0;
                }

                if (WheelSizes.Count > 0)
                {
                    SelectedWheelSize = WheelSizes.FirstOrDefault();
                    if (WheelSizeCircumferenceDic.ContainsKey(SelectedWheelSize))
                    {
                        ObservableCollection<Circumference> circumferences = WheelSizeCircumferenceDic[SelectedWheelSize];
                        Circumference firstCircumference = circumferences.FirstOrDefault();
                        SelectedCircumference = firstCircumference;
                        CircumferenceMin = circumferences.OrderBy(x => x.Value).FirstOrDefault();
                        CircumferenceMax = circumferences.OrderByDescending(x => x.Value).FirstOrDefault();
                        HandInput = "";
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false through the already completed task.
                _logger.LogError("【InitCustomerParamForRead】Error：" + ex.Message);
                result = false;
            }
            return Task.FromResult(result);
        }
        #endregion
    }
}
