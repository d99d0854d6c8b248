/*
 * Declares a factory whose Create call returns a BSTDevice.
 */
using ElneLia;

namespace Besst.Core.Drivers
{
    /// <summary>
    /// 工厂类
    /// </summary>
    public interface IDriverFactory
    {
        BSTDevice Create();
    }
}
