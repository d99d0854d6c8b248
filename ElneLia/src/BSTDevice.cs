using System.Net.Sockets;
using ElneLia.BasePacket;
using ElneLia.Common;
using HidSharp;

namespace ElneLia
{
    /// <summary>
    /// The USB box: 65-byte reports (byte 0 = report id 0) through HidSharp, or through TCP to the
    /// stand-in box when VELRIVEL_BOX=host:port is set. Each input report goes, by its first byte,
    /// to one delegate: 0x33 controller voltage, USB_READ bus frames, 0x27 firmware progress of the
    /// box writing a component ([2..5] progress, big-endian, [6] N, N bytes of ASCII status), any
    /// other byte box replies and firmware acks.
    /// </summary>
    public class BSTDevice
    {
        public const int FIRMWARE_STATUS = 0x27;
        public delegate void DelegateHexData(string hex);
        public delegate void DelegateHexCTLVolData(string hex);
        public delegate void DelegatePacket(Packet pack);
        public delegate void DelegateBstConnetStatus(BST_TOOL_CONNEC_STATUS status);
        public delegate void DelegateFirmwareStatus(int progress, string processStatus);

        public event DelegateHexData hexdataDelegate;
        public event DelegateHexCTLVolData hexCTLVolData;
        public event DelegatePacket canpacketDelegate;
        public event DelegateBstConnetStatus bstConnetStatus;
        public static DelegateFirmwareStatus firmwareStatusDelegate;
        /// <summary>The box runs its work firmware: true from opening until the link drops (a box entering its boot loader re-enumerates).</summary>
        public bool _isOnWorkMode;

        private static readonly BSTDevice instance = new BSTDevice();
        private readonly object writeLock = new object();
        private Stream stream;

        public static BSTDevice GetSingleton() => instance;

        public bool isConnected() => stream != null;

        /// <summary>Opens the box after waiting interval ms; isRefresh drops an open link first.</summary>
        public bool opendevice(bool isRefresh, int interval)
        {
            lock (writeLock)
            {
                if (isRefresh && stream != null) { stream.Dispose(); stream = null; }
                if (stream != null) return true;
                Thread.Sleep(interval);
                try
                {
                    var box = Environment.GetEnvironmentVariable("VELRIVEL_BOX");
                    if (!string.IsNullOrEmpty(box))
                    {
                        var hostPort = box.Split(':');
                        stream = new TcpClient(hostPort[0], int.Parse(hostPort[1])).GetStream();
                    }
                    else if (DeviceList.Local.GetHidDevices().FirstOrDefault(d => d.GetMaxOutputReportLength() == 65)?.TryOpen(out HidStream hid) == true)
                    {
                        hid.ReadTimeout = Timeout.Infinite;
                        stream = hid;
                    }
                }
                catch (Exception e) { Console.WriteLine(e.Message); }
                if (stream == null) return false;
                _isOnWorkMode = true;
                var reading = stream;
                new Thread(() => readLoop(reading)) { IsBackground = true }.Start();
            }
            bstConnetStatus?.Invoke(BST_TOOL_CONNEC_STATUS.BST_TOOL_CONNECTED);
            return true;
        }

        public bool BytesWrite(byte[] report)
        {
            try
            {
                lock (writeLock)
                {
                    var buffer = new byte[65];
                    Array.Copy(report, buffer, Math.Min(65, report.Length));
                    stream.Write(buffer, 0, 65);
                    return true;
                }
            }
            catch (Exception) { return false; }
        }

        private void readLoop(Stream reading)
        {
            var report = new byte[65];
            try
            {
                while (true)
                {
                    for (int n = 0, r; n < 65; n += r)
                        if ((r = reading.Read(report, n, 65 - n)) <= 0) throw new IOException("box closed");
                    var hex = Convert.ToHexString(report, 1, 64);
                    try
                    {
                        if (report[1] == (int)USB_CMD.USB_CMD_GET_CTL_VOL) hexCTLVolData?.Invoke(hex);
                        else if (report[1] == (int)USB_CMD.USB_READ)
                            foreach (var pack in PacketParse.hexStrToPacket(hex)) canpacketDelegate?.Invoke(pack);
                        else if (report[1] == FIRMWARE_STATUS)
                            firmwareStatusDelegate?.Invoke(report[2] << 24 | report[3] << 16 | report[4] << 8 | report[5], System.Text.Encoding.ASCII.GetString(report, 7, report[6]));
                        else hexdataDelegate?.Invoke(hex);
                    }
                    catch (Exception e) { Console.WriteLine(e.Message); }
                }
            }
            catch (Exception e) { Console.WriteLine(e.Message); }
            lock (writeLock)
            {
                if (stream != reading) return;
                stream = null;
                _isOnWorkMode = false;
            }
            bstConnetStatus?.Invoke(BST_TOOL_CONNEC_STATUS.BST_TOOL_CONNETING);
        }
    }
}
