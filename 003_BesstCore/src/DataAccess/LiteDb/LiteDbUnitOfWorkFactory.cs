using System.IO;
using Besst.DataAccess.Configuration;
using Besst.DataAccess.UnitOfWork;
using LiteDB;

namespace Besst.Core.DataAccess.LiteDb
{
	public class LiteDbUnitOfWorkFactory : IUnitOfWorkFactory
	{
		private readonly DatabaseConfiguration _databaseConfiguration;

		public LiteDbUnitOfWorkFactory(DatabaseConfiguration databaseConfiguration)
		{
			this._databaseConfiguration = databaseConfiguration;
		}

		public IUnitOfWork Create()
		{
			// Every call opens a new database. With the in-memory option, each unit gets its own
			// empty store and nothing is shared between units.
			return new LiteDbUnitOfWork(_databaseConfiguration.UseInMemoryDatabase ? CreateInMemoryDatabase() : CreateDatabaseFromConnectionString());
		}

		private static LiteDatabase CreateInMemoryDatabase()
		{
			// The stream lives only as long as this database; nothing reaches disk.
			return new LiteDatabase(new MemoryStream());
		}

		private LiteDatabase CreateDatabaseFromConnectionString()
		{
			return new LiteDatabase(_databaseConfiguration.ConnectionString);
		}
	}
}
