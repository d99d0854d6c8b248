using ElneLia.BasePacket;

namespace ElneLia
{
    /// <summary>
    /// Writes to a bus node and waits for its one-byte reply (01 taken, 00 refused), which comes
    /// like a read reply.
    /// </summary>
    public class HandlerCanWrite
    {
        private static BSTDevice device = BSTDevice.GetSingleton();
        private readonly HandlerCanRead reader = new HandlerCanRead();

        public Task<ResponsePacket> WriteShortFrameData(RequsetPacket request, int timeout)
        {
            return reader.readShortLongCmd(request, timeout);
        }

        /// <summary>A payload longer than a frame goes as consecutive 8-byte frames of one id, ended by a shorter (or empty) frame.</summary>
        public Task<ResponsePacket> WriteLongFrameData(RequsetPacket request, int timeout)
        {
            var payload = request.Payload;
            for (; payload.Length >= 16; payload = payload.Substring(16))
            {
                device.BytesWrite(PacketParse.buildRequestByte(new RequsetPacket(request.UsbCommand, request.Source, request.Target, request.Can, request.Code, request.SubCode, payload.Substring(0, 16))));
            }
            return reader.readShortLongCmd(new RequsetPacket(request.UsbCommand, request.Source, request.Target, request.Can, request.Code, request.SubCode, payload), timeout);
        }
    }
}
