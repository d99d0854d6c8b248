/*
 * Byte-sized yes/no answer returned by the main window's Confirm interaction.
 */
namespace Besst.Core.Services.Abstractions.Models.Enums
{
    public enum DialogResult : byte
    {
        Yes,
        No
    }
}
