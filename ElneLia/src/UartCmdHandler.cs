/*
 * Declares an internal class that has no members.
 */
namespace ElneLia
{
    class UartCmdHandler
    {
    }
}
