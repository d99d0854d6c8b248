/*
 * Stores a user record through one unit of work and reads it back through a second unit from the
 * same file-backed factory, showing the data lasts beyond the unit that wrote it.
 */
using Besst.Core.DataAccess.LiteDb;
using Besst.Core.DataAccess.Models;
using Besst.DataAccess.Configuration;
using Xunit;

namespace Velrivel.Tests.Core;

public class LiteDbUnitOfWorkTests
{
    static void Store(LiteDbUnitOfWorkFactory factory)
    {
        using var uow = factory.Create();
        uow.GetRepository<UserModel>().Upsert("User", new UserModel { UserName = "tester", IsRemember = true });
    }

    static UserModel Read(LiteDbUnitOfWorkFactory factory)
    {
        using var uow = factory.Create();
        return uow.GetRepository<UserModel>().GetById("User");
    }

    [Fact]
    public void FileDatabaseReadsBackWhatAnEarlierUnitStored()
    {
        // A fresh GUID file name keeps runs apart, and the finally deletes the file.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        try
        {
            var factory = new LiteDbUnitOfWorkFactory(new DatabaseConfiguration { ConnectionString = path });
            Store(factory);
            var user = Read(factory);
            Assert.Equal(("tester", true), (user.UserName, user.IsRemember));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
