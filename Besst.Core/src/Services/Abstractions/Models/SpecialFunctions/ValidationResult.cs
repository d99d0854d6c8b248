/*
 * Holds a success flag and a message, with no change notification.
 */
namespace Besst.Core.Services.Abstractions.Models.SpecialFunctions
{
    public class ValidationResult
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; }
    }
}
