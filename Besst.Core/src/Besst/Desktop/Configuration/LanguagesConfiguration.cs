/*
 * Holds a settable list of available locale strings, null until assigned.
 */
using System.Collections.Generic;

namespace Besst.Desktop.Configuration
{
    public class LanguagesConfiguration
    {
        public List<string> AvailableLocales { get; set; }
    }
}
