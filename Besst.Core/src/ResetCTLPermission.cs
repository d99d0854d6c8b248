namespace Besst.Core
{
    /// <summary>
    /// One code per role, separate from the codes in WriteReadCTLPermission.
    /// </summary>
    public class ResetCTLPermission
    {
        public const string CustomerPermission = "1097";
        public const string DealerPermission = "1628";
    }
}
