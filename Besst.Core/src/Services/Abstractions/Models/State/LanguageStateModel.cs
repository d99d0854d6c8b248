/*
 * Holds two plain data objects, a language name and code pair and a tip's visibility and text,
 * without change notification.
 */
namespace Besst.Core.Services.Abstractions.Models.State
{
    public class LanguageStateModel
    {
        public string Name { get; set; }

        public string Code { get; set; }
    }

    public class LanguageTip
    {
        public bool IsVisible { get; set; }

        public string Text { get; set; }
    }
}
