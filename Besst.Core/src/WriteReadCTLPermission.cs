/*
 * Holds one permission code string per role: customer, dealer, factory and RD.
 */
namespace Besst.Core
{
	public class WriteReadCTLPermission
	{
		public const string CustomerPermission = "BF02";
		public const string DealerPermission = "1121";
		public const string FactoryPermission = "1487";
		public const string RDPermission = "1247";
	}
}
