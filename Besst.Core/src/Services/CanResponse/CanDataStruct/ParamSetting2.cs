/*
 * Start angle and start acceleration as text, with the raw block; setParam2 parses both into bytes
 * 36 and 54.
 */
namespace Besst.Core.Services.CanResponse.CanDataStruct
{
    /// <summary>
    /// 控制参数设定2: 启动角度和启动加速度
    /// </summary>
    public class ParamSetting2
    {
        public bool State { get; set; }
        public string OriginHex { get; set; }
        public string StartAngle { get; set; }
        public string StartAcc { get; set; }
    }
}
