using Besst.DataAccess.Repositories;
using Besst.DataAccess.UnitOfWork;
using LiteDB;

namespace Besst.Core.DataAccess.LiteDb
{
	public class LiteDbUnitOfWork : IUnitOfWork
	{
		private readonly LiteDatabase _database;

		public LiteDbUnitOfWork(LiteDatabase database)
		{
			_database = database;
		}

		/// <summary>
		/// Each call wraps a new repository over the LiteDB collection named after T.
		/// </summary>
		public IRepository<T> GetRepository<T>() where T : class
		{
			return new Repository<T>(_database.GetCollection<T>());
		}

		public void SaveChanges()
		{
			_database.Commit();
		}

		/// <summary>
		/// This unit owns the database, so disposing it closes the database behind every repository
		/// it handed out.
		/// </summary>
		public void Dispose()
		{
			_database.Dispose();
		}
	}
}
