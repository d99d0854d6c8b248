/*
 * Loads gear-level definitions for assist ratio and start acceleration from XML files under the
 * application base directory, then reads the customer parameter set "BF02" from the device through
 * the read service and writes it back through the write service. ReadValidGearXml fills
 * _validGearDic, which maps a total gear count to a list of controller gear numbers.
 * ReadAssistRatioXml and ReadStartAccelerationXml look up _totalGear in that map to choose and
 * name the displayed levels. GetCustomerParamInfo stores the read setting in _customerParameter,
 * and SetCustomerParam later reuses its original hex strings for the write. Each method catches
 * exceptions and logs the message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Avalonia;
using Avalonia.Threading;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Besst.Core.Services.Abstractions.Models.Users;
using Besst.Core.Services.CanDataAnalysis.CanResponseEntity;
using Besst.Core.Services.CanResponse;
using Besst.Core.Services.CanResponse.CanDataStruct;
using Besst.Core.ViewModels.Interfaces.MainWindow.ParameterSettings;
using DynamicData;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Helpers;

namespace Besst.Core.ViewModels.Implementations.MainWindow.ParameterSettings;

public partial class ParameterSettingViewModel : ViewModelBase, IParameterSettingViewModel
{
    /// <summary>
    /// Reuses existing entries across calls. Only entries whose Controller appears in the
    /// valid-gear list for the current total gear are shown, and they appear in the order of that
    /// list.
    /// </summary>
    public void ReadAssistRatioXml()
    {
        try
        {
            // Read once so that every lookup in this pass uses the same total gear, even if the
            // field changes meanwhile.
            float totalGear = _totalGear;
            // The collections are created lazily so this can run first. Later calls keep the same
            // instances, so bindings to them stay valid.
            if (AssistRatioes == null)
            {
                AssistRatioes = new ObservableCollection<AssistRatio>();
            }

            if (UseAssistRatioes == null)
            {
                UseAssistRatioes = new SourceList<AssistRatio>();
            }

            string path = AppDomain.CurrentDomain.BaseDirectory + "ConfigFiles/ParameterSetting/AssistRatio-en.xml";
            // A missing file returns silently and leaves both collections exactly as they were.
            if (!File.Exists(path))
            {
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            // If the root element is absent, SelectSingleNode yields null. The resulting exception
            // is caught below and only logged.
            XmlNodeList nodes = doc.SelectSingleNode("AssistRatio")!.SelectNodes("Gear");
            foreach (XmlElement node in nodes)
            {
                // Parse results are ignored. A missing or non-numeric attribute becomes 0, because
                // GetAttribute returns an empty string for an absent attribute. For example,
                // Min="abc" gives Min 0.
                int.TryParse(node.GetAttribute("Index").ToString(), out int index);
                int.TryParse(node.GetAttribute("Controller").ToString(), out int controller);
                double.TryParse(node.GetAttribute("Min").ToString(), out double min);
                double.TryParse(node.GetAttribute("Max").ToString(), out double max);
                AssistRatio newLevel = new AssistRatio()
                {
                    Index = index,
                    Controller = controller,
                    Min = min,
                    Max = max,
                    Value = 0,
                    IsShow = false
                };
                // Entries are matched by Index. An existing entry keeps its earlier Controller,
                // Min, Max and Value, and only IsShow is reset, so edits to the file's limits do
                // not reach entries already loaded. With a duplicate Index in the file, the first
                // definition wins.
                AssistRatio? find = AssistRatioes.FirstOrDefault(x => x.Index == index);
                if (find is null)
                {
                    AssistRatioes.Add(newLevel);
                }
                else
                {
                    find.IsShow = false;
                }
            }

            List<int> validGears = new List<int>();
            // With no entry for this total gear, or an empty list, the method returns before
            // clearing UseAssistRatioes. The displayed list then stays as it was, while every
            // entry from the file is now hidden.
            if (_validGearDic!.ContainsKey(totalGear))
            {
                validGears = _validGearDic[totalGear];
            }

            int validGearCount = validGears.Count;
            if (validGearCount <= 0)
            {
                return;
            }

            // Names come from the position j, not from Index. For valid gears [2,4,6], the entry
            // with Controller 2 becomes "Level 1" and Controller 6 becomes "Level 3". A gear with
            // no matching entry is skipped but still uses up a number, so [2,5,6] without a
            // Controller 5 gives "Level 1" and "Level 3".
            UseAssistRatioes.Clear();
            for (int j = 0; j < validGearCount; j++)
            {
                int validGear = validGears[j];
                // Only the first entry with this Controller is used. A gear listed twice adds the
                // same object to the displayed list twice.
                AssistRatio? level = AssistRatioes.FirstOrDefault(x => x.Controller == validGear);
                if (level is null)
                {
                    continue;
                }
                else
                {
                    int oldIndex = level.Index;
                    level.IsShow = true;

                    level.Name = $"Level {j + 1}";

                    // The width is split over every listed gear, including skipped ones, and
                    // floored. For example, a width of 500 over 3 gears gives 166.67, which
                    // becomes 166.
                    level.Width = Convert.ToInt32(Math.Floor(_assistRatioWidth / (validGearCount * 1f)));
                    // The displayed list holds the same objects as AssistRatioes, so edits made
                    // through it change the master entries directly.
                    UseAssistRatioes.Add(level);
                }
            }
        }
        catch (Exception earg)
        {
            // Only the message is logged. Entries already added or changed before the failure stay
            // as they are.
            _logger.LogError("【ReadAssistRatioXml】Error：" + earg.Message);
        }
    }
    
    /// <summary>
    /// Follows the same steps as ReadAssistRatioXml, but uses the start acceleration file, a
    /// default Value of 1 and _startAcceleration for the width.
    /// </summary>
    public void ReadStartAccelerationXml()
    {
        try
        {
            float totalGear = _totalGear;
            if (StartAccelerationes == null)
            {
                StartAccelerationes = new ObservableCollection<StartAcceleration>();
            }

            if (UseStartAccelerationes == null)
            {
                UseStartAccelerationes = new SourceList<StartAcceleration>();
            }

            string path = AppDomain.CurrentDomain.BaseDirectory + "ConfigFiles/ParameterSetting/StartAcceleration-en.xml";
            if (!File.Exists(path))
            {
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodes = doc.SelectSingleNode("StartAcceleration")!.SelectNodes("Gear");
            foreach (XmlElement node in nodes)
            {
                int.TryParse(node.GetAttribute("Index").ToString(), out int index);
                int.TryParse(node.GetAttribute("Controller").ToString(), out int controller);
                double.TryParse(node.GetAttribute("Min").ToString(), out double min);
                double.TryParse(node.GetAttribute("Max").ToString(), out double max);
                StartAcceleration newLevel = new StartAcceleration()
                {
                    Index = index,
                    Controller = controller,
                    Min = min,
                    Max = max,
                    Value = 1,
                    IsShow = false
                };
                StartAcceleration? find = StartAccelerationes.FirstOrDefault(x => x.Index == index);
                if (find is null)
                {
                    StartAccelerationes.Add(newLevel);
                }
                else
                {
                    find.IsShow = false;
                }
            }

            List<int> validGears = new List<int>();
            // An unknown total gear or an empty list returns here, leaving UseStartAccelerationes
            // untouched.
            if (_validGearDic!.ContainsKey(totalGear))
            {
                validGears = _validGearDic[totalGear];
            }

            int validGearCount = validGears.Count;
            if (validGearCount <= 0)
            {
                return;
            }

            UseStartAccelerationes.Clear();
            for (int j = 0; j < validGearCount; j++)
            {
                int validGear = validGears[j];
                StartAcceleration? level = StartAccelerationes.FirstOrDefault(x => x.Controller == validGear);
                if (level is null)
                {
                    continue;
                }
                else
                {
                    int oldIndex = level.Index;
                    level.IsShow = true;

                    level.Name = $"Level {j + 1}";

                    // Example: a _startAcceleration of 300 over 4 valid gears gives 75 per level.
                    level.Width = Convert.ToInt32(Math.Floor(_startAcceleration / (validGearCount * 1f)));
                    UseStartAccelerationes.Add(level);
                }
            }
        }
        catch (Exception earg)
        {
            _logger.LogError("【ReadStartAccelerationXml】Error：" + earg.Message);
        }
    }
    
    /// <summary>
    /// Returns true only when the read finishes and at least one of the two state flags is set.
    /// Cancellation is checked only after the read completes, so a cancelled call still waits for
    /// the device but then changes nothing.
    /// </summary>
    public async Task<bool> GetCustomerParamInfo(CancellationToken ct = default)
    {
        bool isSuccess = false;
        try
        {
            //获取参数信息
            CustomerParamSetting customerParamSetting =  await _canReadService.getCustomerParamter("BF02");
            if (ct.IsCancellationRequested)
            {
                return isSuccess;
            }

            // When neither part was read, the method returns before storing the setting.
            // _customerParameter keeps the previous read, and its hex strings would be reused by
            // SetCustomerParam.
            if (!customerParamSetting.StateCurrentLimit && !customerParamSetting.StateStartAccAndRatio)
            {
                return isSuccess;
            }
            
            // The setting is serialised so that fields can be looked up by name. Position j in
            // each collection takes property j+1, so AssistRatioes[0] receives AssistRatio1,
            // whatever its Index. _customerParameter is assigned before the loops, so a failure
            // inside them leaves it replaced while the method returns false.
            JObject json = JObject.FromObject(customerParamSetting);
            _customerParameter = customerParamSetting;
            for (int j = 0; j < AssistRatioes.Count; j++)
            {
                AssistRatio level = AssistRatioes[j];
                JProperty? item = json.Property($"AssistRatio{j+1}");
                if (item is null)
                {
                    level.Value = 0;
                    // A missing property gives both 0. OldValue is set together with Value because
                    // SetCustomerParam counts changes by comparing the two.
                    level.OldValue = 0;
                }
                else
                {
                    if (item.HasValues)
                    {
                        // A value that is not an integer fails to parse and gives 0. A JSON null,
                        // for example, prints as an empty string.
                        int.TryParse(item.Value.ToString(),out int itemValue);
                        level.Value=itemValue;
                        level.OldValue = itemValue;
                    }
                    else
                    {
                        level.Value = 0;
                        level.OldValue=0;
                    }
                }
            }

            for (int j = 0; j < StartAccelerationes.Count; j++)
            {
                StartAcceleration level = StartAccelerationes[j];
                JProperty? item = json.Property($"StartAcceleration{j+1}");
                if (item is null)
                {
                    level.Value = 0;
                    level.OldValue = 0;
                }
                else
                {
                    if (item.HasValues)
                    {
                        int.TryParse(item.Value.ToString(),out int itemValue);
                        level.Value=itemValue;
                        level.OldValue=itemValue;
                    }
                    else
                    {
                        level.Value = 0;
                        level.OldValue = 0;
                    }
                }
            }
            
            // Assist power levels are read from properties named CurrentLevel1, CurrentLevel2 and
            // so on, not from names based on the collection.
            for (int j = 0; j < AssistPowers.Count; j++)
            {
                AssistPower level = AssistPowers[j];
                JProperty? item = json.Property($"CurrentLevel{j+1}");
                if (item is null)
                {
                    level.Value = 0;
                    level.OldValue = 0;
                }
                else
                {
                    if (item.HasValues)
                    {
                        int.TryParse(item.Value.ToString(),out int itemValue);
                        level.Value=itemValue;
                        level.OldValue=itemValue;
                    }
                    else
                    {
                        level.Value = 0;
                        level.OldValue = 0;
                    }
                }
            }

            // The upper limit defaults to 1000 when the property is missing or has no value, and
            // becomes 0 if its text fails to parse. It then overrides the Max read from the XML
            // file on every assist ratio entry. For example, a limit of 800 sets every Max to 800.
            JProperty? upperLimit = json.Property("RatioUpperLimit");
            if (upperLimit is null)
            {
                UseRatioUpperLimit = 1000;
                for (int j = 0; j < AssistRatioes.Count; j++)
                {
                    AssistRatioes[j].Max = UseRatioUpperLimit;
                }
            }
            else
            {
                UseRatioUpperLimit = 1000;
                if (upperLimit.HasValues)
                {
                    int.TryParse(upperLimit.Value.ToString(), out int itemValue);
                    UseRatioUpperLimit = itemValue;
                }
                
                for (int j = 0; j < AssistRatioes.Count; j++)
                {
                    AssistRatioes[j].Max = UseRatioUpperLimit;
                }
            }
            isSuccess = true;
        }
        catch (Exception e)
        {
            _logger.LogError("【GetCustomerParamInfo】Error：" + e.Message);
            isSuccess = false;
        }

        
        return isSuccess;
    }

    /// <summary>
    /// Depends on GetCustomerParamInfo having stored _customerParameter, because its original hex
    /// strings accompany the write. It copies displayed values back into the master lists, builds
    /// the setting, saves an edit record if anything changed, writes to the device, and on success
    /// stores the new hex.
    /// </summary>
    public async Task<bool> SetCustomerParam(string sn,CancellationToken ct = default)
    {
        bool res;
        try
        {
            // Cancellation is checked only here. Once past this point, the log save and the device
            // write run to completion.
            if (ct.IsCancellationRequested)
            {
                return false;
            }

            string oldCurrent = _customerParameter.OriginHexCurrent;
            string oldStartAccAndRatio = _customerParameter.OriginHexStartAccAndRatio;

            //设置参数配置
            List<AssistPower> powers = AssistPowers.ToList();
            int assistPowerCount = AssistPowers == null ? 0 : AssistPowers.Count(x => x.IsShow);
            if (assistPowerCount > 0)
            {
                List<AssistPower> showAssistPowers = powers.Where(x => x.IsShow).ToList();
                // The count of shown entries bounds the index into the displayed list. If the
                // displayed list holds fewer items, the index goes out of range, and the exception
                // is caught, returning false before anything is sent.
                for (int j = 0; j < assistPowerCount; j++)
                {
                    AssistPower shownLevel = UseAssistPowers.Items.ToArray()[j];
                    int index = shownLevel.Index;
                    
                    AssistPower? find = AssistPowers.FirstOrDefault(x => x.Index == index);
                    if (find is null)
                    {
                        continue;
                    }

                    find.Value = shownLevel.Value;
                }
            }
            
            //设置参数配置
            List<StartAcceleration> accelerationes = StartAccelerationes.ToList();
            int startAccelerationCount = StartAccelerationes == null ? 0 : StartAccelerationes.Count(x => x.IsShow);
            if (startAccelerationCount > 0)
            {
                List<StartAcceleration> showStartAccelerationes = accelerationes.Where(x => x.IsShow).ToList();
                for (int j = 0; j < startAccelerationCount; j++)
                {
                    StartAcceleration shownLevel = UseStartAccelerationes.Items.ToArray()[j];
                    int index = shownLevel.Index;
                    
                    StartAcceleration? find = StartAccelerationes.FirstOrDefault(x => x.Index == index);
                    if (find is null)
                    {
                        continue;
                    }

                    find.Value = shownLevel.Value;
                }
            }

            //设置参数配置
            List<AssistRatio> ratioes = AssistRatioes.ToList();
            int assistRatioCount = AssistRatioes == null ? 0 : AssistRatioes.Count(x => x.IsShow);
            // When UseAssistRatioes was filled by ReadAssistRatioXml, it holds the same objects as
            // AssistRatioes, so this copy then assigns each Value to itself.
            if (assistRatioCount > 0)
            {
                List<AssistRatio> showAssistRatioes = ratioes.Where(x => x.IsShow).ToList();
                for (int j = 0; j < assistRatioCount; j++)
                {
                    AssistRatio shownLevel = UseAssistRatioes.Items.ToArray()[j];
                    int index = shownLevel.Index;
                    
                    AssistRatio? find = AssistRatioes.FirstOrDefault(x => x.Index == index);
                    if (find is null)
                    {
                        continue;
                    }

                    find.Value = shownLevel.Value;
                }
            }

            // Fields are filled by position: the first nine entries of each collection become
            // fields 1 to 9. Further entries are not sent, and absent positions send 0. For
            // example, with five assist ratios, AssistRatio6 to AssistRatio9 are sent as 0.
            CustomerParamSetting customerParamSetting = new CustomerParamSetting()
            {
                CurrentLevel1 = AssistPowers.Count > 0 ? AssistPowers[0].Value : 0,
                CurrentLevel2 = AssistPowers.Count > 1 ? AssistPowers[1].Value : 0,
                CurrentLevel3 = AssistPowers.Count > 2 ? AssistPowers[2].Value : 0,
                CurrentLevel4 = AssistPowers.Count > 3 ? AssistPowers[3].Value : 0,
                CurrentLevel5 = AssistPowers.Count > 4 ? AssistPowers[4].Value : 0,
                CurrentLevel6 = AssistPowers.Count > 5 ? AssistPowers[5].Value : 0,
                CurrentLevel7 = AssistPowers.Count > 6 ? AssistPowers[6].Value : 0,
                CurrentLevel8 = AssistPowers.Count > 7 ? AssistPowers[7].Value : 0,
                CurrentLevel9 = AssistPowers.Count > 8 ? AssistPowers[8].Value : 0,
                
                StartAcceleration1 = StartAccelerationes.Count>0?StartAccelerationes[0].Value:0,
                StartAcceleration2 = StartAccelerationes.Count>1?StartAccelerationes[1].Value:0,
                StartAcceleration3 = StartAccelerationes.Count>2?StartAccelerationes[2].Value:0,
                StartAcceleration4 = StartAccelerationes.Count>3?StartAccelerationes[3].Value:0,
                StartAcceleration5 = StartAccelerationes.Count>4?StartAccelerationes[4].Value:0,
                StartAcceleration6 = StartAccelerationes.Count>5?StartAccelerationes[5].Value:0,
                StartAcceleration7 = StartAccelerationes.Count>6?StartAccelerationes[6].Value:0,
                StartAcceleration8 = StartAccelerationes.Count>7?StartAccelerationes[7].Value:0,
                StartAcceleration9 = StartAccelerationes.Count>8?StartAccelerationes[8].Value:0,
                
                AssistRatio1 = AssistRatioes.Count>0?AssistRatioes[0].Value:0,
                AssistRatio2 = AssistRatioes.Count>1?AssistRatioes[1].Value:0,
                AssistRatio3 = AssistRatioes.Count>2?AssistRatioes[2].Value:0,
                AssistRatio4 = AssistRatioes.Count>3?AssistRatioes[3].Value:0,
                AssistRatio5 = AssistRatioes.Count>4?AssistRatioes[4].Value:0,
                AssistRatio6 = AssistRatioes.Count>5?AssistRatioes[5].Value:0,
                AssistRatio7 = AssistRatioes.Count>6?AssistRatioes[6].Value:0,
                AssistRatio8 = AssistRatioes.Count>7?AssistRatioes[7].Value:0,
                AssistRatio9 = AssistRatioes.Count>8?AssistRatioes[8].Value:0,
                RatioUpperLimit = UseRatioUpperLimit,
                
            };
            
            //记录日志
            int modifiedAssistPowersCount = AssistPowers.Count(x => x.Value != x.OldValue);
            // Counts entries changed since the last read. A single changed value in any collection
            // triggers the edit record. OldValue is not updated after a write, so saving again
            // without a fresh read records the same change again.
            int modifiedAssistRatioesCount = AssistRatioes.Count(x => x.Value != x.OldValue);
            int modifiedStartAccelerationesCount = StartAccelerationes.Count(x => x.Value != x.OldValue);

            if (modifiedAssistPowersCount > 0 || modifiedAssistRatioesCount > 0 || modifiedStartAccelerationesCount > 0)
            {
                // The record holds "old" and "new" objects keyed by position, and assist power
                // uses AssistPower{n} here instead of CurrentLevel{n}. It is saved before the
                // device write, so it is kept even if that write fails.
                ObjectRecordLog log = new ObjectRecordLog();
                log.SN = sn;
                log.Type = ObjectRecordType.EDIT;
                JObject recordData = new JObject();
                recordData["old"] = new JObject();
                for (int j = 0; j < AssistRatioes.Count; j++)
                {
                    AssistRatio level = AssistRatioes[j];
                    recordData["old"][$"AssistRatio{j+1}"]=level.OldValue;
                }
                for (int j = 0; j < StartAccelerationes.Count; j++)
                {
                    StartAcceleration level = StartAccelerationes[j];
                    recordData["old"][$"StartAcceleration{j+1}"]=level.OldValue;
                }
                for (int j = 0; j < AssistPowers.Count; j++)
                {
                    AssistPower level = AssistPowers[j];
                    recordData["old"][$"AssistPower{j+1}"]=level.OldValue;
                }
                recordData["new"] = new JObject();
                for (int j = 0; j < AssistRatioes.Count; j++)
                {
                    AssistRatio level = AssistRatioes[j];
                    recordData["new"][$"AssistRatio{j+1}"]=level.Value;
                }
                for (int j = 0; j < StartAccelerationes.Count; j++)
                {
                    StartAcceleration level = StartAccelerationes[j];
                    recordData["new"][$"StartAcceleration{j+1}"]=level.Value;
                }
                for (int j = 0; j < AssistPowers.Count; j++)
                {
                    AssistPower level = AssistPowers[j];
                    recordData["new"][$"AssistPower{j+1}"]=level.Value;
                }
                log.Data = recordData.ToString();
                // A failure here throws before the write, so nothing is sent and the method
                // returns false.
                await _appSession!.SaveObjectRecord(log);
            }
            
            // Both original hex strings go with the new values. On success, only the current-limit
            // hex and _paramSetting1's hex take the returned value, and the ?. skips
            // _paramSetting1 when it is null. OriginHexStartAccAndRatio keeps its earlier value.
            ElneLia.BasePacket.SetResult setResult = await _canWriteService.setCustomerParam(oldCurrent,oldStartAccAndRatio,customerParamSetting,"BF02");
            res = setResult.IsSuccess;
            if (res)
            {
                _paramSetting1?.OriginHex = setResult.OriginHex;
                _customerParameter.OriginHexCurrent = setResult.OriginHex;
            }
        }
        catch (Exception e)
        {
            _logger.LogError("【SetParam1】Error：" + e.Message);
            res = false;
        }
        return res;
    }

    /// <summary>
    /// Builds the map used by both level readers, so it must run before them. For example, Gear="3"
    /// Controller="2,4,6" maps key 3 to [2,4,6].
    /// </summary>
    public void ReadValidGearXml()
    {
        try
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "ConfigFiles/ParameterSetting/ValidGear.xml";
            if (!File.Exists(path))
            {
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNodeList nodes = doc.SelectSingleNode("ValidGear")!.SelectNodes("Item");
            foreach (XmlElement node in nodes)
            {
                int.TryParse(node.GetAttribute("Gear").ToString(), out int gear);
                // RemoveEmptyEntries drops empty pieces, so "2,,4" gives [2,4]. A non-numeric
                // piece still becomes 0 and is added as a gear.
                List<string> controllerStr =node.GetAttribute("Controller").ToString().Split(",", StringSplitOptions.RemoveEmptyEntries).ToList();
                List<int> controller = new List<int>();
                for (int i = 0; i < controllerStr.Count; i++)
                {
                    int.TryParse(controllerStr[i], out int item);
                    controller.Add(item);
                }
                // TryAdd keeps the first list for a repeated Gear, and on a reload existing keys
                // are not replaced.
                _validGearDic.TryAdd(gear,controller);
            }
        }
        catch (Exception earg)
        {
            _logger.LogError("【ReadValidGearXml】Error：" + earg.Message);
        }
    }

    /// <summary>
    /// A plain auto-property with no change notification, unlike IsAuth.
    /// </summary>
    public bool IsVerify { get; set; }

    /// <summary>
    /// The ReactiveUI source generator supplies the body, which raises property-changed
    /// notifications so bindings update.
    /// </summary>
    [Reactive] public partial bool IsAuth { get; set; }
}
