/*
 * Each box command is wrapped in a request from GetToolRequest and sent through one HandlerTool.
 * Each method reports only whether the request status was SUCCESS, so no reply data reaches the
 * caller.
 */
using Besst.Core.Services.Abstractions.DeviceTool;
using Besst.Core.Services.GetCanRequest;
using ElneLia;
using ElneLia.BasePacket;
using ElneLia.Common;

namespace Besst.Core.Services.DeviceTool
{
    /// <summary>
    /// The box's own commands, sent through HandlerTool.
    /// </summary>
    public class DeviceToolService : IDeviceToolService
    {
        private readonly HandlerTool _toolHand = new HandlerTool();

        private async Task<bool> send(RequestTool request) => (await _toolHand.writeToolCmd(request)).RequestStatus == REQUEST_RESULT.SUCCESS;

        /// <summary>
        /// The hex is handed to the wake-up request as given.
        /// </summary>
        public Task<bool> WakeUpAsync(string hex) => send(GetToolRequest.wakeUp(hex));

        public Task<bool> Reset() => send(GetToolRequest.reset());

        public Task<bool> SwitchModel(string model) => send(GetToolRequest.switchModel(model));

        public Task<bool> ClearBoxBin() => send(GetToolRequest.clearBoxBin());
    }
}
