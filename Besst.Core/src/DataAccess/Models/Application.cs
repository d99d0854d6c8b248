/*
 * Holds a display name, an argument string and an executable path as three independently settable
 * strings.
 */
namespace Besst.Core.DataAccess.Models
{
    public class Application
    {
        public string DisplayName { get; set; }

        public string Arguments { get; set; }

        public string ExecutePath { get; set; }
    }
}
