/*
 * Odometer data with all values kept as strings, plus a State flag and the raw hex it came from.
 */
namespace Besst.Core.Services.CanResponse.CanDataStruct
{
    /// <summary>
    /// 总里程、单次里程和最高速度
    /// </summary>
    public class ODO
    {
        public bool State { get; set; }
        public string Odometer { get; set; }
        public string Trip { get; set; }
        public string MaxSpeed { get; set; }
        public string OriginHex { get; set; }
    }
}
