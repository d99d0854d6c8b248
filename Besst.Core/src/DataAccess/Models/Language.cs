/*
 * Pairs a Name string with a Code string; both start null.
 */
namespace Besst.Core.DataAccess.Models
{
    public class Language
    {
        public string Name { get; set; }

        public string Code { get; set; }
    }
}
