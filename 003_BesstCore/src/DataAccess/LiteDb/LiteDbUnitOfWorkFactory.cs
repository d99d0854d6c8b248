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

		public LiteDbUnitOfWorkFactory(DatabaseConfiguration databaseConfiguration)
		{
			this._databaseConfiguration = databaseConfiguration;
		}

		public IUnitOfWork Create()
		{
			// Every call opens a new database. With the in-memory option, all units of this factory
			// share one store, which is gone when the program ends.
			return new LiteDbUnitOfWork(_databaseConfiguration.UseInMemoryDatabase ? CreateInMemoryDatabase() : CreateDatabaseFromConnectionString());
		}

		private LiteDatabase CreateInMemoryDatabase()
		{
			// Disposing the database leaves the stream open; nothing reaches disk.
			return new LiteDatabase(_memoryStream);
		}

		private LiteDatabase CreateDatabaseFromConnectionString()
		{
			return new LiteDatabase(_databaseConfiguration.ConnectionString);
		}
	}
}
