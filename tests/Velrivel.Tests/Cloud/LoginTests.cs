/*
 * Checks the login service against a cloud server started in-process on a free port, and checks
 * that saving an object record stamps it with the current time.
 */
using System.Net;
using Besst.Core.DataAccess.LiteDb;
using Besst.Core.Services;
using Besst.Core.Services.Abstractions.Models.Users;
using Besst.DataAccess.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Velrivel.Tests.Cloud;

public class LoginTests
{
    [Fact]
    public async Task LoginAsync_TestAccountSucceeds_WrongPasswordRefused()
    {
        var cloud = CloudServer.Cloud.Start(0);
        // The default proxy is process-wide, so every HttpClient created afterwards reaches this
        // server without changing the service's URLs.
        HttpClient.DefaultProxy = new WebProxy(cloud.App.Urls.First());
        try
        {
            var login = new LoginService(NullLogger.Instance, null);

            var ok = await login.LoginAsync("tester@example.com", "Test1234");
            Assert.True(ok.IsSuccess);
            Assert.Equal("U1001", ok.Data.User.UId);
            Assert.True(ok.Data.User.Date < DateTime.Now);
            // The server keeps each request it got, so the login form shows the password was sent
            // as typed.
            Assert.Equal("Test1234", cloud.Received.First(x => x.Path.EndsWith("user/login")).Form["password"]);

            var refused = await login.LoginAsync("tester@example.com", "wrong");
            Assert.False(refused.IsSuccess);
            Assert.Equal("Incorrect e-mail or password", refused.Message);
        }
        finally
        {
            // Stopping in finally frees the server even when an assertion fails.
            await cloud.App.StopAsync();
        }
    }

    [Fact]
    public async Task SaveObjectRecord_stamps_the_record_in_unix_seconds()
    {
        var login = new LoginService(NullLogger.Instance, new LiteDbUnitOfWorkFactory(new DatabaseConfiguration { UseInMemoryDatabase = true }));
        var log = new ObjectRecordLog();
        Assert.True(await login.SaveObjectRecord(log));
        // Time is in Unix seconds, so a ±5 s window covers the gap between saving and this check.
        Assert.InRange(log.Time - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -5, 5);
    }
}
