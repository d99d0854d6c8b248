using Besst.Core.Drivers;
using Besst.Core.Services.Abstractions;
using ElneLia;
using ElneLia.Common;
using Microsoft.Extensions.Logging;

namespace Besst.Core.Services
{
    /// <summary>
    /// Base of the services that use the box: opens it and tells the login session whether it is
    /// connected. A monitoring service also passes on each change of the box's link until paused.
    /// </summary>
    public abstract class DriverService : IDriverService
    {
        private readonly BSTDevice _device;

        public ILoginService AppSession { get; }

        public ILogger Logger { get; }

        protected DriverService(IDriverFactory driverFactory, ILoginService appSession, ILogger logger, bool isMonitor)
        {
            _device = driverFactory.Create();
            AppSession = appSession;
            Logger = logger;
            if (isMonitor)
            {
                _device.bstConnetStatus += onConnectStatus;
            }
        }

        public async Task<bool> ConnectionAsync(bool isRefresh = true, int interval = 300)
        {
            var isConnected = await Task.Run(() => _device.opendevice(isRefresh, interval));
            await AppSession.SetConnectionStatusAsync(isConnected);
            return isConnected;
        }

        public Task PauseDeviceMonitorAsync()
        {
            _device.bstConnetStatus -= onConnectStatus;
            return Task.CompletedTask;
        }

        private void onConnectStatus(BST_TOOL_CONNEC_STATUS status) => AppSession.SetConnectionStatusAsync(status == BST_TOOL_CONNEC_STATUS.BST_TOOL_CONNECTED);
    }
}
