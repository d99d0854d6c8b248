/*
 * Wraps a single Path string in an object of its own.
 */
namespace Besst.Core.DataAccess.Models
{
    public class FilePathModel
    {
        public string Path { get; set; }
    }
}
