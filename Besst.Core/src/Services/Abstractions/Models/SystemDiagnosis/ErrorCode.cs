/*
 * Holds an error code record with descriptive text and file and video references, plus event data
 * that names a type. ErrorCode derives from ReactiveObject but uses plain properties, so none of
 * them notify.
 */
namespace Besst.Core.Services.Abstractions.Models.SystemDiagnosis
{
    public class ErrorCode:ReactiveUI.ReactiveObject
    {
        public int Id { get; set; }
        public int Code { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public string Desc { get; set; }

        public string Solution { get; set; }
        public string Target { get; set; }
        public string File { get; set; }
        public string Video { get; set; }
    }

    public class GoToMechanicalEventArgs : System.EventArgs
    {
        public string Type { get; set; }
    }
}
