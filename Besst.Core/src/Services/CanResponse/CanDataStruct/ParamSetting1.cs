/*
 * Holds the assist settings read from the controller: pulse number, sensor type, nine current
 * levels and nine speed levels, plus the raw hex block. CanWriteService.setParam1 writes the
 * eighteen levels back into bytes 40 to 57 of that block, currents first. Each value is cast to a
 * byte there, so only its low 8 bits are sent.
 */
namespace Besst.Core.Services.CanResponse.CanDataStruct
{
    /// <summary>
    /// 控制参数设定1: 助力档位电流和限速 (names are read by reflection as CurrentLevel{n}/SpeedLevel{n})
    /// </summary>
    public class ParamSetting1
    {
        public bool State { get; set; }
        public string OriginHex { get; set; }
        public int PulseNum { get; set; }
        public int SensorType { get; set; }
        public int CurrentLevel1 { get; set; }
        public int CurrentLevel2 { get; set; }
        public int CurrentLevel3 { get; set; }
        public int CurrentLevel4 { get; set; }
        public int CurrentLevel5 { get; set; }
        public int CurrentLevel6 { get; set; }
        public int CurrentLevel7 { get; set; }
        public int CurrentLevel8 { get; set; }
        public int CurrentLevel9 { get; set; }
        public int SpeedLevel1 { get; set; }
        public int SpeedLevel2 { get; set; }
        public int SpeedLevel3 { get; set; }
        public int SpeedLevel4 { get; set; }
        public int SpeedLevel5 { get; set; }
        public int SpeedLevel6 { get; set; }
        public int SpeedLevel7 { get; set; }
        public int SpeedLevel8 { get; set; }
        public int SpeedLevel9 { get; set; }
    }
}
