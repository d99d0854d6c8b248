using System.Net;
using Besst.Core.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Velrivel.Tests.Cloud;

public class LoginTests
{
    [Fact]
    public async Task LoginAsync_TestAccountSucceeds_WrongPasswordRefused()
    {
        var cloud = CloudServer.Cloud.Start(0);
        HttpClient.DefaultProxy = new WebProxy(cloud.App.Urls.First());
        try
        {
            var login = new LoginService(NullLogger.Instance, null);

            var ok = await login.LoginAsync("tester@example.com", "Test1234");
            Assert.True(ok.IsSuccess);
            Assert.Equal("U1001", ok.Data.User.UId);
            Assert.True(ok.Data.User.Date < DateTime.Now);

            var refused = await login.LoginAsync("tester@example.com", "wrong");
            Assert.False(refused.IsSuccess);
            Assert.Equal("Incorrect e-mail or password", refused.Message);
        }
        finally
        {
            await cloud.App.StopAsync();
        }
    }
}
