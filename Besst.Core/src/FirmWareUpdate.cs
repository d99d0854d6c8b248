/*
 * Holds a single constant, ConnectTimeout, fixed at 5.
 */
namespace Besst.Core
{
    public class FirmWareUpdate
    {
        /// <summary>
        /// 连接超时时间
        /// </summary>
        public const int ConnectTimeout = 5;
    }
}
