/*
 * Byte-sized Dark or Light theme; Dark is 0, so it is the default.
 */
namespace Besst.Core.Services.Abstractions.Models.Enums
{
    public enum Theme : byte
    {
        Dark,
        Light
    }
}
