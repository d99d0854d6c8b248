using Besst.DataAccess.Repositories;
using Besst.DataAccess.UnitOfWork;
using LiteDB;

namespace Besst.Core.DataAccess.LiteDb
{
	public class LiteDbUnitOfWork : IUnitOfWork
	{
		private readonly LiteDatabase _database;
		private readonly bool _ownsDatabase;

		public LiteDbUnitOfWork(LiteDatabase database, bool ownsDatabase = true)
		{
			_database = database;
			_ownsDatabase = ownsDatabase;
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
		/// A unit that owns its database closes it, and with it every repository it handed out.
		/// </summary>
		public void Dispose()
		{
			if (_ownsDatabase) _database.Dispose();
		}
	}
}
