/*
 * Byte-sized login state; OffLine is 0, so it is the default.
 */
namespace Besst.Core.Services.Abstractions.Models.Enums
{
    public enum LoginState : byte
    {
        OffLine,
        OnLine,
    }
}
