/*
 * Produces units of work; the services here take one for each operation and dispose it with using.
 */
namespace Besst.DataAccess.UnitOfWork
{
	public interface IUnitOfWorkFactory
	{
		IUnitOfWork Create();
	}
}
