/*
 * A disposable unit of work that hands out typed repositories and commits their changes through
 * SaveChanges.
 */
using System;
using Besst.DataAccess.Repositories;

namespace Besst.DataAccess.UnitOfWork
{
	public interface IUnitOfWork : IDisposable
	{
		IRepository<T> GetRepository<T>() where T : class;

		void SaveChanges();
	}
}
