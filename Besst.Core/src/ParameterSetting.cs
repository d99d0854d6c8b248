/*
 * Declares an empty public class with no members or behavior.
 */
namespace Besst.Core
{
    public class ParameterSetting
    {
       
    }
}
