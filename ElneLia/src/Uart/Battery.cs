/*
 * Declares Battery as an internal class with no members or behavior.
 */
namespace ElneLia.Uart
{
    class Battery
    {
    }
}
