/*
 * Fills the parameter-setting view model's selection lists and level values from data read off the
 * controller. GetWheel takes wheel diameter, circumference and speed limit either from stored
 * fields or from RecordData. It selects the matching list entry for each, inserting a new entry
 * when none matches; -999 marks a value as absent. ReadSpeedLimitXml and ReadAssistPowersXml load
 * level definitions from XML files under the application folder, then use the _validGearDic entry
 * for _totalGear to show, name and size the usable levels. GetParamInfo1 reads parameter block
 * "BF02" and copies its SpeedLevelN and CurrentLevelN values onto those level lists by position,
 * so it relies on the XML readers having filled them; it also sets the startup-angle range.
 */
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Besst.Core.Services.CanResponse.CanDataStruct;
using Besst.Core.Converters;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Extensions;
using ReactiveUI.Validation.Helpers;
using LiteDB;
using System.Reactive;
using System.Globalization;

namespace Besst.Core.ViewModels.Implementations.MainWindow.ParameterSettings
{
    public partial class ParameterSettingViewModel : ViewModelBase, IParameterSettingViewModel
    {
        /// <summary>控制器項目比較</summary>
        /// <param name="isInTime">是否為即時取值</param>
        /// <param name="ct">取消任務請求</param>
        /// <returns>返回任務與運作結果</returns>
        public Task<bool> GetWheel(bool isInTime, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            // Stays false unless all three values are present; the lists are still updated for
            // whichever values are present.
            var result = false;
            try
            {
                // Cancellation is checked only here, before any work; once the lists start
                // changing the method runs to the end.
                if (ct.IsCancellationRequested)
                {
                    return Task.FromResult(result);
                }
                //BIKEWHEEL參數

                var _tempWheelDiam = !isInTime ? _wheelDiam : RecordData["WheelDiam"];
                // With the line above, isInTime false takes the stored fields and true takes the
                // RecordData entries of the same names.
                var _tempWheelSize = !isInTime ? _wheelSize : RecordData["WheelSize"];
                var _tempSpeedLimit = !isInTime ? _speedLimit : RecordData["SpeedLimit"];

                //BIKEWHEEL參數
                if (_tempWheelDiam != -999f && WheelSizes != null)
                {
                    // Matching uses exact float equality on Inch, so 27.5 matches only an entry of
                    // exactly 27.5.
                    var getWheelSize = WheelSizes.FirstOrDefault(x => x.Inch == _tempWheelDiam);
                    if (getWheelSize != null)
                    {
                        this.SelectedWheelSize = getWheelSize;
                        this.OldSelectedWheelSize = getWheelSize;
                    }
                    else
                    {
                        var firstWheelSize = WheelSizes.FirstOrDefault(x => x.Inch > _tempWheelDiam);
                        var indexOf_WheelSizes = WheelSizes.IndexOf(firstWheelSize);
                        // The inserted entry gets Index -1 and IsDefault false rather than a list
                        // position. With a list of 26, 27.5 and 29 and a diameter of 28, the first
                        // larger entry is 29 at index 2, so 28 goes in at index 2.
                        var insertWheelSize = new WheelSize
                        {
                            Inch = _tempWheelDiam,
                            Index = -1,
                            IsDefault = false,
                        };
                        // The unknown diameter goes in before the first larger one. If no entry is
                        // larger, FirstOrDefault gives null and IndexOf gives -1, and it goes at
                        // the end.
                        WheelSizes.Insert(indexOf_WheelSizes < 0 ? WheelSizes.Count : indexOf_WheelSizes, insertWheelSize);
                        // Selected and OldSelected point at the same entry, so right after reading
                        // they match.
                        this.SelectedWheelSize = insertWheelSize;
                        this.OldSelectedWheelSize = insertWheelSize;
                    }
                }

                if (_tempWheelSize != -999f && Circumferences != null)
                {
                    // Circumferences is searched by Value with exact float equality.
                    var getCircumference = Circumferences.FirstOrDefault(x => x.Value == _tempWheelSize);
                    if (getCircumference != null)
                    {
                        this.SelectedCircumference = getCircumference;
                        // Min and max come from sorting the current Circumferences by Value, not
                        // from list position.
                        this.CircumferenceMin = Circumferences.OrderBy(x => x.Value).FirstOrDefault();
                        this.CircumferenceMax = Circumferences.OrderByDescending(x => x.Value).FirstOrDefault();
                        this.OldSelectedCircumference = getCircumference;
                        // ToString here uses the current culture, unlike the invariant culture
                        // used for the speed limit name below.
                        this.HandInput = getCircumference.Value.ToString();
                    }
                    else
                    {
                        // With no match, the value goes into the dictionary list kept for the
                        // selected wheel size. In this branch the Circumferences property itself
                        // is not reassigned.
                        if (WheelSizeCircumferenceDic.ContainsKey(this.SelectedWheelSize))
                        {
                            var circumference = WheelSizeCircumferenceDic[this.SelectedWheelSize];
                            // Same sorted insertion as for wheel sizes: before the first larger
                            // value, or at the end when none is larger.
                            var firstCircumference = circumference.FirstOrDefault(x => x.Value > _tempWheelSize);
                            var indexOf_WheelSizeCircumferenceDic = circumference.IndexOf(firstCircumference);
                            var insertCircumference = new Circumference
                            {
                                Name = _tempWheelSize,
                                Value = _tempWheelSize
                            };
                            circumference.Insert(indexOf_WheelSizeCircumferenceDic < 0 ? circumference.Count : indexOf_WheelSizeCircumferenceDic, insertCircumference);
                            this.SelectedCircumference = insertCircumference;
                            this.CircumferenceMin = circumference.OrderBy(x => x.Value).FirstOrDefault();
                            this.CircumferenceMax = circumference.OrderByDescending(x => x.Value).FirstOrDefault();
                        }
                        else
                        {
                            // With no list yet for this wheel size, a one-entry list becomes
                            // Circumferences and is stored under the wheel size, so a later call
                            // takes the dictionary branch. Min and max are then both that single
                            // entry.
                            var circumference = new ObservableCollection<Circumference>();
                            var insertCircumference = new Circumference
                            {
                                Name = _tempWheelSize,
                                Value = _tempWheelSize
                            };
                            circumference.Add(insertCircumference);
                            this.Circumferences = circumference;
                            this.SelectedCircumference = insertCircumference;
                            this.CircumferenceMin = circumference.OrderBy(x => x.Value).FirstOrDefault();
                            this.CircumferenceMax = circumference.OrderByDescending(x => x.Value).FirstOrDefault();
                            this.WheelSizeCircumferenceDic.Add(this.SelectedWheelSize, circumference);
                        }

                        // Unlike the found branch, OldSelectedCircumference is a separate object
                        // with the same Name and Value, not the inserted instance.
                        this.OldSelectedCircumference = new Circumference
                        {
                            Name = _tempWheelSize,
                            Value = _tempWheelSize
                        };
                        this.HandInput = _tempWheelSize.ToString();
                    }
                }

                if (_tempSpeedLimit != -999f && RateLimitings != null)
                {
                    // Speed limits are matched by Value with exact float equality.
                    var getRateLimiting = this.RateLimitings.FirstOrDefault(x => x.Value == _tempSpeedLimit);
                    if (getRateLimiting != null)
                    {
                        this.SelectedRateLimiting = getRateLimiting;
                        this.OldSelectedRateLimiting = getRateLimiting;
                    }
                    else
                    {
                        // Index is the sort key. A zero speed gets float.MaxValue so it sorts
                        // last, and its name comes from the resource string. Other values use
                        // their invariant text, so 25.5 becomes "25.5" whatever the culture. The
                        // entry is marked IsValid false.
                        var insertRateLimiting = new RateLimiting
                        {
                            Index = (_tempSpeedLimit == 0) ? float.MaxValue : _tempSpeedLimit,
                            Value = _tempSpeedLimit,
                            Name = (_tempSpeedLimit == 0) ? _resource.GetString(_textZeroSpeed) : _tempSpeedLimit.ToString(CultureInfo.InvariantCulture),
                            IsValid = false,
                        };
                        this.RateLimitings.Add(insertRateLimiting);
                        // After the add, the property is replaced by a new collection sorted by
                        // Index, so the new entry lands in order. The property then holds a
                        // different collection instance than before.
                        this.RateLimitings = new ObservableCollection<RateLimiting>(this.RateLimitings.OrderBy(x => x.Index).ToList());
                        this.SelectedRateLimiting = insertRateLimiting;
                        this.OldSelectedRateLimiting = insertRateLimiting;
                    }
                }
                // Any of the three values being -999 gives false, even though the present ones
                // were already applied above.
                result = !(_tempWheelDiam == -999f ||
                _tempWheelSize == -999f ||
                _tempSpeedLimit == -999f);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; list changes made before the failure stay
                // in place.
                _logger.LogError("【GetWheel】Error：{message}", ex.Message);
                result = false;
            }
            // The work is synchronous; the result is returned as an already completed task.
            return Task.FromResult(result);
        }

        /// <summary>讀取Gear的XML資訊。</summary>
        public void ReadSpeedLimitXml()
        {
            try
            {
                // The total gear count is the key into _validGearDic that decides which levels are
                // usable.
                var gear = this._totalGear;
                // The lists are created only when null, so the same instances are reused across
                // calls.
                if (SpeedLimits == null)
                {
                    this.SpeedLimits = new ObservableCollection<SpeedLimit>();
                }
                if (UseSpeedLimits == null)
                {
                    this.UseSpeedLimits = new SourceList<SpeedLimit>();
                }

                // The path is fixed under the application base directory. If the file is missing
                // the method returns silently and leaves the lists as they are.
                var xmlLocation = $@"{AppDomain.CurrentDomain.BaseDirectory}ConfigFiles/ParameterSetting/SpeedLimit-en.xml";
                if (!File.Exists(xmlLocation))
                {
                    return;
                }

                var xDoc = new System.Xml.XmlDocument();
                xDoc.Load(xmlLocation); //路徑包含檔名
                // Each Gear element under the SpeedLimit root element becomes one candidate level.
                foreach (var speedLimitNode in xDoc.SelectSingleNode("SpeedLimit").SelectNodes("Gear"))
                {
                    var xmlGear = (System.Xml.XmlElement)speedLimitNode;
                    // A missing or non-numeric attribute leaves 0. double.TryParse without a
                    // culture follows the current culture's decimal separator.
                    int.TryParse(xmlGear.GetAttribute("Index").ToString(), out int index);
                    int.TryParse(xmlGear.GetAttribute("Controller").ToString(), out int controller);
                    double.TryParse(xmlGear.GetAttribute("Min").ToString(), out double min);
                    double.TryParse(xmlGear.GetAttribute("Max").ToString(), out double max);

                    var speedLimit = new SpeedLimit
                    {
                        Index = index,
                        Controller = controller,
                        Min = min,
                        Max = max,
                        Value = 0,
                        IsShow = false
                    };
                    // Entries are matched on Index. An existing entry is only hidden and keeps its
                    // earlier Min and Max; with duplicate Index values in the file, the first one
                    // is kept.
                    var item = this.SpeedLimits.FirstOrDefault(x => x.Index == index);
                    if (item == null)
                    {
                        this.SpeedLimits.Add(speedLimit);
                    }
                    else
                    {
                        item.IsShow = false;
                    }
                }

                // If the gear count has no entry, the list stays empty, UseSpeedLimits is not
                // cleared, and every entry stays hidden from the loop above.
                var validGearList = new List<int>();
                if (_validGearDic.ContainsKey(gear))
                {
                    validGearList = _validGearDic[gear];
                }

                int count = validGearList.Count;
                if (count > 0)
                {
                    // The shown list is rebuilt on each call, in _validGearDic order.
                    this.UseSpeedLimits.Clear();
                    for (int i = 0; i < count; i++)
                    {
                        var validGear = validGearList[i];
                        // Valid gears are matched on Controller, not Index. A controller with no
                        // entry is skipped but still counts in the numbering and in the width
                        // division.
                        var item = this.SpeedLimits.FirstOrDefault(x => x.Controller == validGear);
                        if (item != null)
                        {
                            item.IsShow = true;
                            item.Name = $"Level {i + 1}";
                            // Width is the available width split evenly and rounded down; 600
                            // across 7 levels gives 85.71, so each gets 85.
                            item.Width = Convert.ToInt32(Math.Floor(this._speedLimitWidth / (count * 1f)));
                            this.UseSpeedLimits.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A malformed file or a missing root node ends up here, with the lists left partly
                // updated.
                _logger.LogError("【ReadSpeedLimitXml】Error：{message}", ex.Message);
            }
        }

        /// <summary>讀取Gear的XML資訊。</summary>
        public void ReadAssistPowersXml()
        {
            try
            {
                // Same steps as ReadSpeedLimitXml, applied to AssistPowers, UseAssistPowers, the
                // AssistPower file and _assistPowerWidth.
                var gear = this._totalGear;
                if (AssistPowers == null)
                {
                    this.AssistPowers = new ObservableCollection<AssistPower>();
                }
                if (UseAssistPowers == null)
                {
                    this.UseAssistPowers = new SourceList<AssistPower>();
                }

                // A missing file returns silently and leaves the assist lists unchanged.
                var xmlLocation = $@"{AppDomain.CurrentDomain.BaseDirectory}ConfigFiles/ParameterSetting/AssistPower-en.xml";
                if (!File.Exists(xmlLocation))
                {
                    return;
                }

                var xDoc = new System.Xml.XmlDocument();
                xDoc.Load(xmlLocation); //路徑包含檔名
                foreach (var assistPowerNode in xDoc.SelectSingleNode("AssistPower").SelectNodes("Gear"))
                {
                    var xmlGear = (System.Xml.XmlElement)assistPowerNode;
                    int.TryParse(xmlGear.GetAttribute("Index").ToString(), out int index);
                    int.TryParse(xmlGear.GetAttribute("Controller").ToString(), out int controller);
                    double.TryParse(xmlGear.GetAttribute("Min").ToString(), out double min);
                    double.TryParse(xmlGear.GetAttribute("Max").ToString(), out double max);

                    var assistPower = new AssistPower
                    {
                        Index = index,
                        Controller = controller,
                        Min = min,
                        Max = max,
                        Value = 0,
                        IsShow = false
                    };
                    // As with speed limits, an entry whose Index already exists is only hidden,
                    // not refreshed from the file.
                    var item = this.AssistPowers.FirstOrDefault(x => x.Index == index);
                    if (item == null)
                    {
                        this.AssistPowers.Add(assistPower);
                    }
                    else
                    {
                        item.IsShow = false;
                    }
                }

                // An unknown gear count leaves UseAssistPowers uncleared and all entries hidden.
                var validGearList = new List<int>();
                if (_validGearDic.ContainsKey(gear))
                {
                    validGearList = _validGearDic[gear];
                }

                int count = validGearList.Count;
                if (count > 0)
                {
                    this.UseAssistPowers.Clear();
                    for (int i = 0; i < count; i++)
                    {
                        var validGear = validGearList[i];
                        var item = this.AssistPowers.FirstOrDefault(x => x.Controller == validGear);
                        if (item != null)
                        {
                            item.IsShow = true;
                            item.Name = $"Level {i + 1}";
                            // Same width rule: the width divided by the number of valid gears,
                            // rounded down.
                            item.Width = Convert.ToInt32(Math.Floor(this._assistPowerWidth / (count * 1f)));
                            this.UseAssistPowers.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; the caller gets no signal of failure.
                _logger.LogError("【ReadAssistPowersXml】Error：{message}", ex.Message);
            }
        }

        public async Task<bool> GetParamInfo1(System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            //參數一基礎數據
            var isSuccess = false;
            try
            {
                // Cancellation is checked only after the read completes, so the token does not
                // stop the read itself.
                var getOperationResult = await _canReadService.getParamInfo1("BF02");
                if (ct.IsCancellationRequested)
                {
                    return isSuccess;
                }
                if (!getOperationResult.State)
                {
                    return isSuccess;
                }
                // Converting the result to a JObject lets each level value be looked up by a
                // property name built from the loop index.
                var jObj = JObject.FromObject(getOperationResult);

                // The raw result is stored before the lists are filled, so it is kept even if a
                // later step throws.
                _paramSetting1 = getOperationResult;
                // Speed Limit設定
                for (int i = 0; i < this.SpeedLimits.Count; i++)
                {
                    // The i-th entry in list order, which is XML order, takes SpeedLevel{i+1}; the
                    // third entry reads SpeedLevel3. A missing property gives 0.
                    var item = this.SpeedLimits[i];
                    var prop = jObj.Property($"SpeedLevel{i + 1}");

                    if (prop == null)
                    {
                        item.Value = 0;
                        item.OldValue = 0;
                        continue;
                    }
                    // Value and OldValue are set together so the read value becomes the baseline.
                    // Text that does not parse as an integer gives 0.
                    if (prop.HasValues)
                    {
                        int.TryParse(prop.Value.ToString(), out int value);
                        item.Value = value;
                        item.OldValue = value;
                        continue;
                    }

                    item.Value = 0;
                    item.OldValue = 0;
                }

                //助力包設定
                for (int i = 0; i < this.AssistPowers.Count; i++)
                {
                    // The assist-power entries read CurrentLevel{i+1} by list position, with the
                    // same zero fallbacks as the speed levels.
                    var item = this.AssistPowers[i];
                    var prop = jObj.Property($"CurrentLevel{i + 1}");

                    if (prop == null)
                    {
                        item.Value = 0;
                        item.OldValue = 0;
                        continue;
                    }
                    if (prop.HasValues)
                    {
                        int.TryParse(prop.Value.ToString(), out int value);
                        item.Value = value;
                        item.OldValue = value;
                        continue;
                    }

                    item.Value = 0;
                    item.OldValue = 0;
                }

                // StartupAngleConversion is pulses per degree: a PulseNum of 36 gives 0.1.
                int pulseNum = getOperationResult.PulseNum;
                int sensorType = getOperationResult.SensorType;
                StartupAngleConversion = pulseNum / Convert.ToDouble(360, CultureInfo.InvariantCulture);
                this.StartupAngle.Max = 360;
                this.StartupAngle.Min = 0;
                // For sensor types 1 and 4, the minimum angle is the degree count for 3 pulses; at
                // 0.1 pulses per degree that is 30. A PulseNum of 0 makes the division infinite,
                // so Convert.ToInt32 throws, which is caught and returns false.
                if (sensorType == 1 || sensorType == 4)
                {
                    this.StartupAngle.Min = Convert.ToInt32(3 / StartupAngleConversion);
                }

                // Success is set only after every step above has run without an exception.
                isSuccess = true;
            }
            catch (Exception ex)
            {
                // A failure, a false State and a cancellation all give the same false result to
                // the caller.
                _logger.LogError("【GetParamInfo1】Error：{message}", ex.Message);
                isSuccess = false;
            }
            return isSuccess;
        }
    }
}
