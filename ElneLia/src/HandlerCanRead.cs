using System.Text;
using ElneLia.BasePacket;
using ElneLia.Common;

namespace ElneLia
{
    /// <summary>
    /// Sends a bus request and gathers its reply: the frames with the request's code, subcode and
    /// channel coming from its target. A reply longer than a frame comes as consecutive 8-byte
    /// frames; the first frame of fewer than 8 bytes ends it. One request is on the bus at a time, as
    /// the replies to two alike requests cannot be told apart. That turn is taken and given back on
    /// pool threads, so a caller whose thread never resumes cannot keep it.
    /// </summary>
    public class HandlerCanRead
    {
        private static BSTDevice device = BSTDevice.GetSingleton();
        private static readonly SemaphoreSlim oneAtATime = new SemaphoreSlim(1, 1);

        public async Task<ResponsePacket> readShortLongCmd(RequsetPacket request, int timeout)
        {
            var response = new ResponsePacket { RequestStatus = REQUEST_RESULT.ERROR_DEVICE_OFFLINE, DataPackets = new List<Packet>() };
            if (!device.isConnected()) return response;
            var data = new StringBuilder();
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            BSTDevice.DelegatePacket onPacket = pack =>
            {
                if (pack.Code != request.Code || pack.SubCode != request.SubCode || pack.Source != request.Target || pack.Can != request.Can) return;
                response.DataPackets.Add(pack);
                data.Append(pack.Data);
                if (pack.DataLen < 8) done.TrySetResult(true);
            };
            await oneAtATime.WaitAsync().ConfigureAwait(false);
            device.canpacketDelegate += onPacket;
            try
            {
                if (!device.BytesWrite(PacketParse.buildRequestByte(request)))
                {
                    response.RequestStatus = REQUEST_RESULT.ERROR_SEND_FAIL;
                    return response;
                }
                if (await Task.WhenAny(done.Task, Task.Delay(timeout)).ConfigureAwait(false) != done.Task)
                {
                    response.RequestStatus = REQUEST_RESULT.ERROR_TIME_OUT;
                    return response;
                }
            }
            finally
            {
                device.canpacketDelegate -= onPacket;
                oneAtATime.Release();
            }
            response.Code = request.Code;
            response.SubCode = request.SubCode;
            response.Source = request.Target;
            response.Target = request.Source;
            response.Can = request.Can;
            response.Data = data.ToString();
            response.DataLen = response.Data.Length / 2;
            response.DataParsed = Encoding.ASCII.GetString(Convert.FromHexString(response.Data)).TrimEnd('\0');
            response.RequestStatus = REQUEST_RESULT.SUCCESS;
            return response;
        }
    }
}
