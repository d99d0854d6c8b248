// Stand-in for the USB box and the bike: keeps each component's state and answers the app's 65-byte reports from it.
using System.Net;
using System.Net.Sockets;
using System.Text;
using ElneLia;
using ElneLia.Common;
using ElneLia.Utils;

namespace BoxSimulator
{
    public class Node
    {
        public bool On = true;
        public string Hw, Sw, Model, Sn;
    }

    /// <summary>
    /// Box replies: [cmd][00][00][N][N bytes]. Bus traffic: [USB_READ][00][count] then up to 4 slots of
    /// [id 4 bytes, wire order][len][8 bytes]; a reply longer than a frame goes as 8-byte frames ended by
    /// a shorter (or empty) one, and so do long writes. A write is answered with one byte: 01 taken, 00 refused.
    /// </summary>
    public class Box
    {
        // WriteReadCTLPermission and ResetCTLPermission codes.
        static readonly string[] Permissions = { "BF02", "1121", "1487", "1247" }, ResetCodes = { "1097", "1628" };
        public readonly Dictionary<DEVICE, Node> Nodes = new()
        {
            [DEVICE.CTL] = new Node { Hw = "CR-H2.1", Sw = "CR-S1.0.3", Model = "CR750", Sn = "CR2024000101" },
            [DEVICE.HMI] = new Node { Hw = "DP-H1.2", Sw = "DP-S2.0.1", Model = "DP350", Sn = "DP2024000202" },
            [DEVICE.BAT] = new Node { Hw = "BT-H1.0", Sw = "BT-S1.1.0", Model = "BT500", Sn = "BT2024000303" },
            [DEVICE.DEVICE_SEN] = new Node { Hw = "SR-H1.0", Sw = "SR-S1.0.0", Model = "SR100", Sn = "SR2024000404" },
            [DEVICE.IOT] = new Node { Hw = "IT-H1.0", Sw = "IT-S1.0.2", Model = "IT200", Sn = "IT2024000505" },
        };
        public Node BoxInfo = new Node { Hw = "BST-H1.0", Sw = "BST-S3.1", Sn = "BST2024000001" };
        public string Imei = "860000000000001", Mac = "A4C1380F0001", Password = "0000";
        public int Odometer = 1234, Trip = 56, MaxSpeed = 32, ServiceMileage = 20000, StartAngle = 30, CtlVoltage = 330;
        public int SpeedLimit = 2500, WheelDiam = 27 << 4 | 5, Circumference = 2200, Cycles = 120, MaxCharge = 240, CurrentCharge = 48;
        public int[] CellMv = Enumerable.Range(0, 10).Select(i => 3700 + i).ToArray();
        public bool Unlocked, KeyCardBound, PosCalibrated, TorqueCalibrated, Fault, RefuseFirmware;
        /// <summary>Box mode (00 normal, 01 diagnosis) and the wake lines last set (0000 all, 0100 display, 0101 released).</summary>
        public string Mode = "00", Wake = "0101";
        public Dictionary<string, byte[]> Blocks = Defaults();
        public byte[] BoxImage;
        public int Port;

        TcpListener listener;
        Stream client;
        readonly object writeLock = new();
        readonly Dictionary<string, List<byte>> pending = new();
        int fwLength, fwCrc, fwType, fwNext;
        MemoryStream fwBody;

        /// <summary>Controller parameter blocks 60/10 (start acc, assist ratios, limit), 60/11 (sensor, pulses, currents, speeds), 60/12 (start angle, start acc).</summary>
        static Dictionary<string, byte[]> Defaults()
        {
            var b10 = new byte[58]; var b11 = new byte[58]; var b12 = new byte[58];
            for (int i = 0; i < 9; i++)
            {
                b10[1 + i] = (byte)(i + 1);
                BitConverter.GetBytes((ushort)(50 * (i + 1))).CopyTo(b10, 10 + 2 * i);
                b11[40 + i] = (byte)(10 * (i + 1));
                b11[49 + i] = 25;
            }
            b10[28] = 0xE8; b10[29] = 0x03;
            b11[13] = 1; b11[15] = 36;
            b12[36] = 3; b12[54] = 2;
            return new() { ["6010"] = b10, ["6011"] = b11, ["6012"] = b12 };
        }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
            new Thread(Broadcast) { IsBackground = true }.Start();
        }

        void Accept()
        {
            while (true)
            {
                var stream = listener.AcceptTcpClient().GetStream();
                lock (writeLock) client = stream;
                new Thread(() => Serve(stream)) { IsBackground = true }.Start();
            }
        }

        void Serve(Stream stream)
        {
            var r = new byte[65];
            try
            {
                while (true)
                {
                    for (int n = 0, k; n < 65; n += k)
                        if ((k = stream.Read(r, n, 65 - n)) <= 0) return;
                    Handle(r);
                }
            }
            catch (IOException) { }
        }

        void Send(byte[] report)
        {
            var buffer = new byte[65];
            report.CopyTo(buffer, 1);
            lock (writeLock)
                try { client?.Write(buffer, 0, 65); } catch (IOException) { }
        }

        void Reply(int cmd, byte[] data) => Send(new byte[] { (byte)cmd, 0, 0, (byte)data.Length }.Concat(data).ToArray());

        static byte[] Id(DEVICE src, DEVICE tgt, CAN can, string codeSub) =>
            Convert.FromHexString(HexHelper.buildHexStringCommand(((int)src).ToString("X2"), ((int)tgt).ToString("X2"), ((int)can).ToString("X2"), codeSub[..2], codeSub[2..]));

        /// <summary>Sends frames (id, data up to 8 bytes) 4 to a report.</summary>
        void SendFrames(List<(byte[] id, byte[] data)> frames)
        {
            for (int i = 0; i < frames.Count; i += 4)
            {
                var report = new List<byte> { (byte)USB_CMD.USB_READ, 0, (byte)Math.Min(4, frames.Count - i) };
                foreach (var (id, data) in frames.Skip(i).Take(4))
                    report.AddRange(id.Append((byte)data.Length).Concat(data).Concat(new byte[8 - data.Length]));
                Send(report.ToArray());
            }
        }

        void SendReply(byte[] id, byte[] data)
        {
            var frames = new List<(byte[], byte[])>();
            for (int i = 0; i <= data.Length; i += 8) frames.Add((id, data.Skip(i).Take(8).ToArray()));
            SendFrames(frames);
        }

        static byte[] Le(int value, int n) => Enumerable.Range(0, n).Select(i => (byte)(value >> 8 * i)).ToArray();
        static int FromLe(byte[] b, int at, int n) => Enumerable.Range(0, n).Sum(i => b[at + i] << 8 * i);
        static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s);

        void Handle(byte[] r)
        {
            switch (r[1])
            {
                case (int)USB_CMD.USB_READ: Bus(r); break;
                case (int)USB_CMD.USB_CMD_GET_CTL_VOL: Reply(r[1], new[] { (byte)(CtlVoltage >> 8), (byte)CtlVoltage }); break;
                case (int)USB_CMD.USB_VERI_CMD_SERIALNUM_SET: Reply(r[1], Ascii(BoxInfo.Sn)); break;
                case (int)USB_CMD.USB_VERI_CMD_SOFTVERNUM_SET: Reply(r[1], Ascii(BoxInfo.Sw)); break;
                case (int)USB_CMD.USB_VERI_CMD_HARDVERNUM_SET: Reply(r[1], Ascii(BoxInfo.Hw)); break;
                case (int)USB_CMD.USB_CMD_CLEAN_SCORE_SET: Reply(r[1], new byte[0]); break;
                case (int)USB_CMD.USB_CMD_DATA_CLEAR_BOX: BoxImage = null; Reply(r[1], new byte[0]); break;
                case (int)USB_CMD.USB_CMD_DATA_RESET: Unlocked = false; fwBody = null; break;
                case (int)USB_CMD.USB_VERI_CMD_SEND: Mode = Convert.ToHexString(r, 4, 1); break;
                case (int)USB_CMD.USB_CMD_DATA_WAKE: Wake = Convert.ToHexString(r, 4, 2); break;
                case 0x24: case 0x29:
                    fwLength = r[5] << 24 | r[6] << 16 | r[7] << 8 | r[8];
                    fwCrc = r[9] << 8 | r[10];
                    fwType = r[13];
                    fwBody = new MemoryStream();
                    fwNext = 0;
                    Reply(0x22, new byte[] { 1 });
                    break;
                case 0x23: FirmwareData(r); break;
            }
        }

        void FirmwareData(byte[] r)
        {
            int k = r[2] << 8 | r[3], n = r[4];
            bool ok = !RefuseFirmware && fwBody != null && k == fwNext && n <= 60 && fwBody.Length + n <= fwLength;
            if (ok) { fwBody.Write(r, 5, n); fwNext++; }
            Send(new byte[] { 0x22, r[2], r[3], 1, (byte)(ok ? 1 : 0) });
            if (!ok || fwBody.Length != fwLength) return;
            var body = fwBody.ToArray();
            int crc = CRC16.Crc16xmodem(body, 0, 0);
            bool can = fwType >= 0x81 && fwType <= 0x9E;
            var version = new string(body.Skip(can ? 16 : 0).TakeWhile(b => b >= 0x20 && b < 0x7F).Take(16).Select(b => (char)b).ToArray());
            var target = fwType switch { 0x81 => DEVICE.DEVICE_SEN, 0x82 or 0x01 => DEVICE.CTL, 0x83 or 0x02 => DEVICE.HMI, 0x84 or 0x8F or 0x94 or 0x03 => DEVICE.BAT, 0x89 => DEVICE.IOT, _ => DEVICE.BESST };
            var node = target == DEVICE.BESST ? BoxInfo : Nodes[target];
            // The image is taken with the last packet, so a version read right after the transfer sees it.
            if (crc == fwCrc && version != "") node.Sw = version;
            if (crc == fwCrc && target == DEVICE.BESST) BoxImage = body;
            Task.Run(async () =>
            {
                await Task.Delay(300);
                Send(new byte[] { 0x26, (byte)(crc >> 8), (byte)crc, 1, (byte)(crc == fwCrc ? 1 : 0) });
                if (crc != fwCrc || target == DEVICE.BESST) return;
                int total = can ? fwLength + 16 : (fwLength + 16) / 120;
                for (int i = 1; i <= 10; i++)
                {
                    await Task.Delay(500 / (i == 1 ? 1 : 5));
                    var status = Ascii(i == 10 ? "SUCCESS" : "UPDATING");
                    int progress = total * i / 10;
                    Send(new byte[] { BSTDevice.FIRMWARE_STATUS, (byte)(progress >> 24), (byte)(progress >> 16), (byte)(progress >> 8), (byte)progress, (byte)status.Length }.Concat(status).ToArray());
                }
            });
        }

        void Bus(byte[] r)
        {
            var idHex = Convert.ToHexString(r, 4, 4);
            var pack = PacketParse.parseCommand(idHex);
            if (!pending.TryGetValue(idHex, out var payload)) pending[idHex] = payload = new List<byte>();
            payload.AddRange(r.Skip(9).Take(r[8]));
            if (r[8] >= 8) return;
            pending.Remove(idHex);
            if (!Nodes.TryGetValue(pack.Target, out var node) || !node.On) return;
            var codeSub = pack.Code + pack.SubCode;
            var reply = pack.Can == CAN.CAN_WRITE ? new[] { (byte)(Write(codeSub, payload.ToArray()) ? 1 : 0) } : Read(codeSub, node);
            if (reply != null) SendReply(Id(pack.Target, pack.Source, pack.Can, codeSub), reply);
        }

        byte[] Read(string codeSub, Node node) => codeSub switch
        {
            "6000" => Ascii(node.Hw),
            "6001" => Ascii(node.Sw),
            "6002" => Ascii(node.Model),
            "6003" => Ascii(node.Sn),
            "6013" => Ascii(Imei),
            "6014" => Ascii(Mac),
            "6301" => Le(Odometer, 3).Concat(Le(Trip, 3)).Concat(Le(MaxSpeed, 2)).ToArray(),
            "630B" => new byte[] { 0 }.Concat(Le(ServiceMileage, 3)).ToArray(),
            "6010" or "6011" or "6012" => Unlocked ? Blocks[codeSub] : new byte[0],
            "62D9" => Unlocked ? Le(StartAngle, 2) : new byte[0],
            "F203" => new byte[] { 0x5A, 0x3C, 0x01, 0x7F },
            "6400" => new[] { (byte)CellMv.Length },
            "6401" => Le(Cycles, 2).Concat(Le(MaxCharge, 2)).Concat(Le(CurrentCharge, 2)).ToArray(),
            _ when codeSub.StartsWith("640") => Enumerable.Range(4 * (codeSub[3] - '2'), 4).SelectMany(i => Le(i < CellMv.Length ? CellMv[i] : 0, 2)).ToArray(),
            _ => null,
        };

        bool Write(string codeSub, byte[] p)
        {
            var hex = Convert.ToHexString(p);
            switch (codeSub)
            {
                case "7F01": return Unlocked = Permissions.Contains(hex);
                case "7F00":
                    if (!ResetCodes.Contains(hex)) return false;
                    Blocks = Defaults();
                    StartAngle = 30;
                    return true;
                case "6010": case "6011": case "6012":
                    if (!Unlocked || p.Length != 58) return false;
                    Blocks[codeSub] = p;
                    return true;
                case "62D9":
                    if (!Unlocked || p.Length != 2) return false;
                    StartAngle = FromLe(p, 0, 2);
                    return true;
                case "3203":
                    if (!Unlocked || p.Length != 6) return false;
                    (SpeedLimit, WheelDiam, Circumference) = (FromLe(p, 0, 2), FromLe(p, 2, 2), FromLe(p, 4, 2));
                    return true;
                case "6302":
                    Odometer = FromLe(p, 0, 3);
                    if (Odometer == 0) Trip = MaxSpeed = 0;
                    return true;
                case "630B": ServiceMileage = FromLe(p, 1, 3); return true;
                case "6500": KeyCardBound = p[0] == 1; return true;
                case "630A": Password = hex; return true;
                case "6101": return TorqueCalibrated = !Fault;
                case "6200":
                    Task.Run(async () =>
                    {
                        for (int i = 0; i <= 10; i++)
                        {
                            await Task.Delay(100);
                            SendFrames(new() { (Id(DEVICE.CT, DEVICE.BESST, CAN.CAN1, "6200"), new[] { (byte)(i < 10 ? 2 : Fault ? 0 : 1) }) });
                        }
                        PosCalibrated = !Fault;
                    });
                    return true;
            }
            return false;
        }

        /// <summary>Presence broadcasts every 200 ms from each component that is on; the rider's brake, light, gear and pedalling change each second unless Fault is set (which also fails the calibrations).</summary>
        void Broadcast()
        {
            for (int tick = 0; ; tick++)
            {
                Thread.Sleep(200);
                int s = Fault ? 0 : tick / 5;
                byte gear = new byte[] { 0, 11, 13, 21, 23, 3, 6 }[s % 7];
                var frames = new List<(byte[], byte[])>();
                void From(DEVICE node, string codeSub, params byte[] data)
                {
                    if (Nodes[node].On) frames.Add((Id(node, DEVICE.None, CAN.CAN0, codeSub), data));
                }
                From(DEVICE.HMI, "6300", 0x05, gear, (byte)(s % 2));
                From(DEVICE.CTL, "3201", Le(gear == 6 ? 400 : 1500 + 100 * (s % 10), 2).Concat(Le(Fault ? 0 : 150, 2)).Concat(Le(3600, 2)).ToArray());
                From(DEVICE.CTL, "3203", Le(SpeedLimit, 2).Concat(Le(WheelDiam, 2)).Concat(Le(Circumference, 2)).ToArray());
                From(DEVICE.CTL, "1200", (byte)(s % 2 * 3));
                From(DEVICE.DEVICE_SEN, "3200", 0, 0, 0, (byte)(Fault ? 0 : 60 + s % 20), 0xDC, 0x05);
                From(DEVICE.BAT, "3400", 0x10, 0x27, 0x40, 0x1F, 80, 80);
                From(DEVICE.BAT, "3401", 0x96, 0x00, 0x10, 0x0E, 65);
                From(DEVICE.IOT, "3903", 1);
                SendFrames(frames);
            }
        }
    }
}
