using System.IO;
using Besst.DataAccess.Configuration;
using Besst.DataAccess.UnitOfWork;
using LiteDB;

namespace Besst.Core.DataAccess.LiteDb
{
	public class LiteDbUnitOfWorkFactory : IUnitOfWorkFactory
	{
		private readonly DatabaseConfiguration _databaseConfiguration;
		private readonly MemoryStream _memoryStream = new MemoryStream();
		private LiteDatabase _memoryDatabase;

		public LiteDbUnitOfWorkFactory(DatabaseConfiguration databaseConfiguration)
		{
			this._databaseConfiguration = databaseConfiguration;
		}

		public IUnitOfWork Create()
		{
			// Every call opens a new file database. With the in-memory option, all units of this factory
			// share one database, which is gone when the program ends.
			return _databaseConfiguration.UseInMemoryDatabase
				? new LiteDbUnitOfWork(CreateInMemoryDatabase(), ownsDatabase: false)
				: new LiteDbUnitOfWork(CreateDatabaseFromConnectionString());
		}

		private LiteDatabase CreateInMemoryDatabase()
		{
			// One database over the store for the run: two databases over one stream, open at once, corrupt it
			// and hang; LiteDB serialises the callers of one database itself. Nothing reaches disk.
			return _memoryDatabase ??= new LiteDatabase(_memoryStream);
		}

		private LiteDatabase CreateDatabaseFromConnectionString()
		{
			return new LiteDatabase(_databaseConfiguration.ConnectionString);
		}
	}
}
