/*
 * Defines the command-line switches; -i or --incognito sets the incognito flag, which is optional.
 */
using CommandLine;

namespace Velrivel.Desktop
{
    public class CommandLineOptions
    {
        [Option('i', "incognito", Required = false, HelpText = "Private mode")]
        public bool IsIncognitoModeEnabled { get; set; }
    }
}
