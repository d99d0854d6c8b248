/*
 * Holds two settings: a flag to use an in-memory database, and a connection string.
 */
namespace Besst.DataAccess.Configuration
{
	public class DatabaseConfiguration
	{
		public bool UseInMemoryDatabase { get; set; }

		public string ConnectionString { get; set; }
	}
}
