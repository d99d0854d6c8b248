/*
 * Drives firmware upgrades and the cloud calls around them. A firmware image is classified by its
 * third byte and checked against its header. It is then split into 65-byte packets and handed to
 * HandlerFirmware for upload, and progress from that handler and from the static BSTDevice status
 * delegate is relayed as this class's events. Calls share state through fields: BinFileCheck sets
 * _isCanBinFile and ConvertBufferToPacketList sets _binFileLength, and the upload and
 * device-progress methods read both, so checking and conversion come first. Other members fetch
 * firmware and application metadata over HTTP with RestSharp, save downloads under the application
 * base directory after a checksum and path check, post authorization and application requests, and
 * keep two ignore lists in the local store. Each method that calls the network, the file system or
 * the local store catches its own exceptions and returns a default value instead of throwing.
 */
using Besst.Core.DataAccess.Models;
using Besst.Core.Drivers;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.FirmWares;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.Enums.CanResponse;
using Besst.Core.Services.Abstractions.Models.FirmWare;
using Besst.DataAccess.UnitOfWork;
using Besst.Extensions;

using ElneLia;
using ElneLia.Common;
using ElneLia.Utils;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;

using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Besst.Core.Services.FirmWares
{
    public class FirmWareService : DriverService, IFirmWareService
    {
        /// <summary>
        /// Raised from UpdateFromLocalToBeestProgress, which UplodaFileFromLocalToBeest attaches to
        /// the upload handler, with the total and uploaded counts the handler reports.
        /// </summary>
        public event EventHandler<UpdateFromLocalToBeestEventArgs> FromLocalToBeestProgressUpdateEvent;
        /// <summary>
        /// Raised from UpdateFromBeestToFirmWareProgress, which receives calls only while it is
        /// attached to BSTDevice.firmwareStatusDelegate after a successful upload to a target other
        /// than DEVICE.BESST.
        /// </summary>
        public event EventHandler<UpdateBeestToFirmWareEventArgs> FromBeestToFirmWareProgressUpdateEvent; 
        /// <summary>
        /// Raised once per 1024-byte chunk written by DownBinFileFromCloud, carrying the chunk
        /// number and the chunk total.
        /// </summary>
        public event EventHandler<UpdateCloudBinFileEventArgs> CloudBinFileProgressUpdateEvent;
        /// <summary>
        /// Raised by UpdateDownText; in this class Type 1 carries the upload result text and Type 2
        /// the text shown while waiting for the device.
        /// </summary>
        public event EventHandler<UpdateDownTextEventArgs> DownTextUpdateEvent;

        /// <summary>
        /// Selects the upload mode passed to HandlerFirmware and the length reported with device
        /// progress. It starts true, BinFileCheck sets it from the file's third byte, and
        /// UplodaFileFromLocalToBeest forces it false for DEVICE.BESST. Because it persists between
        /// calls, a file whose third byte is 0xFC keeps whatever value an earlier call left.
        /// </summary>
        private bool _isCanBinFile { get; set; } = true;

        /// <summary>
        /// Cancellation flag for DownBinFileFromCloud: set back to true when a download starts and
        /// read before each chunk, so UpdateCanDownFile(false) during the write loop stops it.
        /// </summary>
        private bool _canDownFile { get; set; } = true;

        private readonly ICanReadService _canReadService;

        /// <summary>
        /// Used to read the signed-in user, whose UserName becomes the applicant address and the
        /// email recipient in the application methods.
        /// </summary>
        private readonly ILoginService _appSession;

        /// <summary>
        /// Opens one unit of work per call for the two ignore lists; each method disposes it at the
        /// end of its using block.
        /// </summary>
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;

        private readonly ILogger _logger;

        #region --文本--

        /// <summary>
        /// Status texts passed to UpdateDownText during upload; this one goes out with Type 2 after
        /// a successful upload to a target other than DEVICE.BESST.
        /// </summary>
        private string _textWaitRespond = "Waiting for device to respond";

        private string _textDownloadingSuccessfully = "Upgrade successfully";

        private string _textDownloadingFailed = "Upgrade failed";

        #endregion

        /// <summary>
        /// Passes the driver factory, session and logger to DriverService and keeps the CAN reader,
        /// session and unit-of-work factory for the methods below.
        /// </summary>
        public FirmWareService(IDriverFactory driverFactory, ICanReadService canReadService, ILoginService appSession, ILogger logger, IUnitOfWorkFactory unitOfWorkFactory) : base(driverFactory, appSession, logger, true)
        {
            _canReadService = canReadService;
            _unitOfWorkFactory = unitOfWorkFactory;
            _logger = logger;
            _appSession = appSession;
        }

        /// <summary>
        /// Total byte length, header included, of the last buffer given to
        /// ConvertBufferToPacketList, or 0 for a null or empty buffer.
        /// UpdateFromBeestToFirmWareProgress reports it, divided by 120 for non-CAN files.
        /// </summary>
        private int _binFileLength { get; set; }

        public byte[] _binFileBuff { get; set; }


        /// <summary>
        /// Bin文件检查
        /// </summary>
        public Task<BinFileCheckResult> BinFileCheck(byte[] buffer)
        {
            // 如果与该固件升级不匹配
            var isNotMatchFirmwareUpload = false;

            // CAN BIN
            var isCanBin = false;

            // 是否是错误数据
            var isUnreasonableData = false;

            // 是否包含CAN固件
            if (buffer[2] > 0x80 && buffer[2] <= 0x9E)
            {
                // 包含CAN固件
                isCanBin = true;

                // 更改固件类型
                _isCanBinFile = true;
            }
            // 是否是串口bin
            else if (buffer[2] > 0x00 && buffer[2] < 0x08)
            {
                //  生成数据包
                isCanBin = false;

                // 更改固件类型
                _isCanBinFile = false;
            }
            // 未知bin文件
            else if (buffer[2] != 0xFC)
            {
                // Reached only when the third byte is 0x00, 0x08..0x80, 0x9F..0xFB or 0xFD..0xFF.
                // A value of 0xFC passes the classification with isCanBin false and leaves
                // _isCanBinFile unchanged, so it is checked like a serial file below.
                isNotMatchFirmwareUpload = true;
            }

            #region -- 验证128之间数据 --

            // CAN files need at least 32 bytes and all other files at least 16, or the indexing
            // below throws. For CAN files the CRC is checked only when bytes 18 through 31 are all
            // zero; if any of them is set, the CRC is skipped and the file passes this block.
            if (isCanBin)
            {
                var isExistValue = false;
                // The loop keeps scanning after a hit, so isExistValue is true if any of the 14
                // bytes at indexes 18..31 is nonzero.
                for (var i = 18; i < 32; i++)
                {
                    if (buffer[i] != 0)
                    {
                        isExistValue = true;
                    }
                }

                if (!isExistValue)
                {
                    // CRC16 XMODEM over everything after the 32-byte header, seeded with 0xFFFF
                    // and written as four uppercase hex digits, e.g. a result of 0x3A7 becomes
                    // "03A7".
                    var computedCrc = CRC16.Crc16xmodem(buffer.Skip(32).ToArray(), 0xFFFF, 0).ToString("X4");
                    // Bytes 16 and 17 hold the stored CRC, turned into hex text in their stored
                    // order for the comparison.
                    var storedCrc = MyConverts.ToHexString(buffer.Skip(16).Take(2).ToArray());
                    // The comparison is ordinal and case-sensitive, and a mismatch returns
                    // ERROR_CRC at once, ahead of the type check below.
                    if (!computedCrc.Equals(storedCrc))
                    {
                        return Task.FromResult(BinFileCheckResult.ERROR_CRC);
                    }
                }
            }
            else
            {
                // Serial files, 0xFC files and files of unknown type take this path: any nonzero
                // byte at indexes 4..15 marks the data as unreasonable.
                for (var i = 4; i < 16; i++)
                {
                    if (buffer[i] != 0)
                    {
                        isUnreasonableData = true;
                    }
                }
            }

            #endregion

            // Nonzero header bytes and an unknown type both end up as ERROR_BIN_DATA; only the CAN
            // CRC mismatch has its own result.
            if (isUnreasonableData || isNotMatchFirmwareUpload)
            {
                return Task.FromResult(BinFileCheckResult.ERROR_BIN_DATA);
            }

            return Task.FromResult(BinFileCheckResult.SUCCESS);
        }


        /// <summary>
        /// 将btf文件转换成数据包List
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public List<byte[]> ConvertBufferToPacketList(byte[] buffer)
        {
            ///获取文件总长度
            _binFileLength = buffer?.Length ?? 0;

            // Entries in the returned list come in this order: a validate packet for 0xFC files,
            // the start packet, one data packet per 60 payload bytes, then an empty array as the
            // last entry.
            var packetList = new List<byte[]>();

            #region 数据校验

            // _binFileLength is already 0 at this point for a null or empty buffer. A non-empty
            // buffer needs at least 5 bytes, since indexes 2 and 4 are read below.
            if (buffer == null || buffer.Length == 0)
            {
                return packetList;
            }

            #endregion

            #region 转换为可用数据

            //头部HEADER
            var header = buffer.Skip(0).Take(16).ToArray();

            // 删除头部16位
            var payload = buffer.Skip(16).Take(buffer.Length - 16).ToArray();

            //计算效验和
            var hexVerify = CRC16.Crc16xmodem(payload, 0xFFFF, 0).ToString("X4");

            //数组长度
            var ArrayLen = payload.Length;
            // Eight uppercase hex digits of the payload length, e.g. 120 bytes gives "00000078"
            // and 1000 gives "000003E8".
            var hexArrLen = ArrayLen.ToString("X8");
            var discarded = 0;
            var buffArrLen = MyConverts.GetBytes(hexArrLen, ref discarded);

            // 长度数组倒序
            var buffArrLenNew = new byte[4];
            // Copies the converted bytes right-aligned into a 4-byte array in the same order, not
            // reversed: buffArrLenNew[3-i] takes buffArrLen[len-1-i], so a shorter result leaves
            // the leading bytes zero.
            for (var i = 0; i < buffArrLen.Length; i++)
            {
                buffArrLenNew[buffArrLenNew.Length - 1 - i] = buffArrLen[buffArrLen.Length - 1 - i];
            }

            #endregion

            #region --创建起始数据包--

            //如果是CAN BIN文件 创建validate
            if (buffer[2] == 0xFC)
            {
                //Validate
                var validatePacket = MyConverts.GetBytes(
                    "0025000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000",
                    ref discarded);
                // Added only for files whose third byte is 0xFC, ahead of the start packet; it
                // comes from a fixed hex string and does not depend on the file contents.
                packetList.Add(validatePacket);
            }

            //起始包1
            var hexHeaderString = "0024000009" + MyConverts.ToHexString(buffArrLenNew) + hexVerify;
            // When byte 4 is 0x40 the start header uses a different leading hex string and, below,
            // copies 5 file bytes instead of 3; the length and CRC parts stay the same. The CRC
            // here covers everything after the 16-byte header, unlike the 32-byte offset used by
            // BinFileCheck.
            if (buffer[4] == 0x40)
            {
                hexHeaderString = "0029000009" + MyConverts.ToHexString(buffArrLenNew) + hexVerify;
            }
            // The header text is the fixed prefix, then the 8 length digits, then the 4 CRC
            // digits, all converted from hex to bytes.
            var buffHeaderStart = MyConverts.GetBytes(hexHeaderString, ref discarded);

            //起始包2 最核心的一个包
            var headerBytes = header.Skip(0).Take(3).ToArray();
            if (buffer[4] == 0x40)
            {
                headerBytes = header.Skip(0).Take(5).ToArray();
            }
            // The start packet is 65 bytes: the header bytes, then the first 3 or 5 bytes of the
            // file, with the rest left zero.
            var startPacket = new byte[65];
            buffHeaderStart.CopyTo(startPacket, 0);
            headerBytes.CopyTo(startPacket, buffHeaderStart.Length);
            packetList.Add(startPacket);

            //4.4.3传输数据包
            //全部数据长度
            var buffCount = (int)Math.Ceiling(ArrayLen / 60d);

            // The packet count rounds up, e.g. a 150-byte payload gives Math.Ceiling(2.5) = 3
            // packets carrying 60, 60 and 30 bytes; an empty payload gives none.
            for (var i = 0; i < buffCount; i++)
            {
                var startInt = i * 60;
                int endInt;
                // The last chunk ends at the payload end; every earlier chunk spans exactly 60
                // bytes.
                if (ArrayLen - startInt <= 60)
                {
                    endInt = ArrayLen;
                }
                else
                {
                    endInt = (i + 1) * 60;
                }

                // Each data packet is 65 bytes: the command bytes, a two-byte sequence number, a
                // one-byte chunk length and up to 60 data bytes, with the rest zero.
                var data = new byte[65];

                var chunk = payload.Skip(startInt).Take(endInt - startInt).ToArray();

                // The sequence is the chunk index, high byte first; chunk 300 gives 0x01 then
                // 0x2C. Only the low 16 bits are kept, so index 65536 would again be 0x00, 0x00.
                byte seqLow = Convert.ToByte(i & 0xFF);
                byte seqHigh = Convert.ToByte((i >> 8) & 0xFF);
                var dataCommand = MyConverts.GetBytes("0023", ref discarded);

                dataCommand.CopyTo(data, 0);
                // 序列
                data[dataCommand.Length + 0] = seqHigh;
                data[dataCommand.Length + 1] = seqLow;
                //数据包长度
                var bufferLength = BitConverter.GetBytes(chunk.Length);
                // Only the first byte from BitConverter is kept, the low byte on little-endian
                // hosts, which holds the whole length because a chunk never exceeds 60 bytes.
                data[dataCommand.Length + 2] = bufferLength[0];
                //将新的字节数组添加进List
                chunk.CopyTo(data, dataCommand.Length + 3);
                packetList.Add(data);
            }

            #endregion

            #region --创建结束数据包--

            // The empty array marks the end of the list and is included in the Count that
            // UplodaFileFromLocalToBeest passes to the handler.
            packetList.Add(new byte[] { });

            #endregion

            // Example: a 136-byte file with third byte 0xFC yields the validate packet, the start
            // packet, two 60-byte data packets and the empty end entry, five entries in all.
            return packetList;
        }


        /// <summary>
        /// 开始上传数据从本地至蓝牙
        /// </summary>
        /// <param name="firmWare"></param>
        /// <param name="binFilePacketList"></param>
        /// <returns></returns>
        public async Task<FIRMWARE_RESULT> UplodaFileFromLocalToBeest(FirmWare firmWare, List<byte[]> binFilePacketList)
        {
            // Stays FIRMWARE_ERROR for a null or empty packet list and when any step throws.
            var res = FIRMWARE_RESULT.FIRMWARE_ERROR;

            try
            {
                if (binFilePacketList != null && binFilePacketList.Count > 0)
                {
                    // DEVICE.BESST targets are always uploaded in non-CAN mode, overriding what
                    // BinFileCheck set; this also makes later device progress divide the length by
                    // 120.
                    if (firmWare.Device == DEVICE.BESST)
                    {
                        _isCanBinFile = false;
                    }

                    // A new HandlerFirmware per call; its uploadStatus reports reach
                    // FromLocalToBeestProgressUpdateEvent through the subscription made next.
                    var handler = new HandlerFirmware();

                    // 事件注册
                    handler.uploadStatus += UpdateFromLocalToBeestProgress;

                    // Awaits the whole transfer; the packet count passed in includes the empty end
                    // entry.
                    res = await handler.uploadPacksAsync(binFilePacketList, binFilePacketList.Count, _isCanBinFile);

                    if (res == FIRMWARE_RESULT.SUCCESS)
                    {
                        UpdateDownText(1, _textDownloadingSuccessfully, firmWare.Device);

                        //更新blest
                        if (firmWare.Device != DEVICE.BESST)
                        {
                            // Other targets keep flashing after the upload, so the waiting text is
                            // sent and device status is forwarded through the static BSTDevice
                            // delegate. Each such call adds one subscription, and
                            // CancelFromBeestToFirmWareProgress removes one.
                            UpdateDownText(2, _textWaitRespond, firmWare.Device);

                            BSTDevice.firmwareStatusDelegate += UpdateFromBeestToFirmWareProgress;
                        }

                        // The progress handler is detached on both result paths, after the result
                        // text has been raised.
                        handler.uploadStatus -= UpdateFromLocalToBeestProgress;
                    }
                    else
                    {
                        UpdateDownText(1, _textDownloadingFailed, firmWare.Device);

                        handler.uploadStatus -= UpdateFromLocalToBeestProgress;
                    }

                    handler = null;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and FIRMWARE_ERROR is returned.
                Logger.LogError("【UplodaFileFromLocalToBeest】发生错误：" + ex.Message);
            }


            return res;
        }


        /// <summary>
        /// 从本地上传到BEEST设备更新事件触发
        /// </summary>
        /// <param name="total"></param>
        /// <param name="upload"></param>
        public void UpdateFromLocalToBeestProgress(int total, int upload)
        {
            // Matches the signature of the handler's uploadStatus and passes both counts on
            // unchanged.
            var eventArgs = new UpdateFromLocalToBeestEventArgs()
            {
                Total = total,
                Upload = upload
            };

            FromLocalToBeestProgressUpdateEvent.Raise(this, eventArgs);
        }


        /// <summary>
        /// 从beest至固件进度事件触发
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="processStatus"></param>
        public void UpdateFromBeestToFirmWareProgress(int progress, string processStatus)
        {
            // CAN files report the full byte length; other files report it divided by 120 with
            // integer division, e.g. 12000 gives 100 and 12050 also gives 100.
            var eventArgs = new UpdateBeestToFirmWareEventArgs()
            {
                Progress = progress,
                ProcessStatus = processStatus,
                BinFileBuffLength = _isCanBinFile ? _binFileLength : _binFileLength / 120
            };

            FromBeestToFirmWareProgressUpdateEvent.Raise(this, eventArgs);
        }


        /// <summary>
        /// 更新下载文本
        /// </summary>
        /// <param name="type"></param>
        /// <param name="downText"></param>
        /// <param name="device"></param>
        public void UpdateDownText(int type, string downText, DEVICE device)
        {
            // Sends the status text together with its device, so listeners can tell which target
            // the message belongs to.
            var eventArgs = new UpdateDownTextEventArgs()
            {
                Type = type,
                DownText = downText,
                Device = device
            };

            DownTextUpdateEvent.Raise(this, eventArgs);
        }


        /// <summary>
        /// 获取序列号以及软件版本
        /// </summary>
        /// <returns></returns>
        public async Task<SerialNumSoftVerInfo?> ReadSerialNumSoftVerInfo(DEVICE target)
        {
            // 此处返回基础数值
            var serialNumSoftVerInfo = new SerialNumSoftVerInfo()
            {
                SerialNumber = "",
                SoftwareVersionNumber = "",
                Device = target
            };

            // SerialNumber and SoftwareVersionNumber start empty and keep that value when not
            // read; an exception is logged and the partly filled object is still returned.
            try
            {
                // 读取软件版本

                if (target == DEVICE.BESST)
                {
                    // DEVICE.BESST itself is read through GetBesstInfoAync; every other target
                    // goes through GetDeviceInfoAync, with DEVICE.BESST as the first argument in
                    // both cases.
                    serialNumSoftVerInfo.SoftwareVersionNumber = await _canReadService.GetBesstInfoAync(DEVICE.BESST, target, DeviceInfoEnum.SoftVer);

                    // The serial number and hardware version are read only when the software
                    // version came back non-empty.
                    if (serialNumSoftVerInfo.SoftwareVersionNumber != "")
                    {
                        serialNumSoftVerInfo.SerialNumber = await _canReadService.GetBesstInfoAync(DEVICE.BESST, target, DeviceInfoEnum.SN);

                        serialNumSoftVerInfo.HardwareVersion = await _canReadService.GetBesstInfoAync(DEVICE.BESST, target, DeviceInfoEnum.HardVer);
                    }
                }
                else
                {
                    serialNumSoftVerInfo.SoftwareVersionNumber = await _canReadService.GetDeviceInfoAync(DEVICE.BESST, target, DeviceInfoEnum.SoftVer);

                    if (serialNumSoftVerInfo.SoftwareVersionNumber != "")
                    {
                        serialNumSoftVerInfo.SerialNumber = await _canReadService.GetDeviceInfoAync(DEVICE.BESST, target, DeviceInfoEnum.SN);

                        // On this branch the software version is read a second time and that value
                        // replaces the first; the device type is read only here.
                        serialNumSoftVerInfo.SoftwareVersionNumber = await _canReadService.GetDeviceInfoAync(DEVICE.BESST, target, DeviceInfoEnum.SoftVer);

                        serialNumSoftVerInfo.HardwareVersion = await _canReadService.GetDeviceInfoAync(DEVICE.BESST, target, DeviceInfoEnum.HardVer);

                        serialNumSoftVerInfo.DeviceType = await _canReadService.GetDeviceInfoAync(DEVICE.BESST, target, DeviceInfoEnum.Type);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("【SerialNumSoftVerInfo】发生错误：" + ex.Message);
            }

            return serialNumSoftVerInfo;
        }


        /// <summary>
        /// 取消升级状态监听
        /// </summary>
        public void CancelFromBeestToFirmWareProgress()
        {
            // Removes one subscription added by a successful upload to a non-DEVICE.BESST target;
            // once none remain, device status no longer raises
            // FromBeestToFirmWareProgressUpdateEvent.
            BSTDevice.firmwareStatusDelegate -= UpdateFromBeestToFirmWareProgress;
        }


        /// <summary>
        /// 从云上下载Bin文件
        /// </summary>
        public async Task<string> DownBinFileFromCloud(FirmWare firmware)
        {
            // Returns the written file path, or an empty string on an empty download, a checksum
            // mismatch, a path outside the cloud folder, cancellation or any exception.
            var binFilePath = "";

            try
            {
                // Set on each call, so a cancellation requested before this point is dropped.
                _canDownFile = true;

                // 创建请求路径
                var url = firmware.CloudFile;

                //创建restClient
                using var client = new RestClient(new RestClientOptions(url)
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = BesstService.Timeout,
                });

                client.UseNewtonsoftJson(new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });

                //创建实例
                var request = new RestRequest();

                request.Method = Method.Get;

                // 获取文件
                var response = await client.DownloadDataAsync(request);

                // The whole file is held in memory before anything is written; with
                // ThrowOnAnyError set, a failed request throws into the catch instead of arriving
                // here.
                if (response.Length != 0)
                {
                    // CRC16 XMODEM with seed 0 over the full file, written as at least two hex
                    // digits, padded to four and lowercased, e.g. 0x1A becomes "001a" and 0xBEEF
                    // becomes "beef".
                    var checkSum = CRC16.Crc16xmodem(response, 0, 0).ToString("X2").PadLeft(4, '0').ToLower();

                    // 判断checkSum是否和后端返回的一致 只要不为空
                    if (!string.IsNullOrEmpty(checkSum) && !string.IsNullOrEmpty(firmware.CheckSum) && checkSum != firmware.CheckSum)
                    {
                        // Rejected only when the firmware record carries a checksum and it
                        // differs; an empty firmware.CheckSum skips the check. The comparison is
                        // case-sensitive.
                        return binFilePath;
                    }

                    // Files are stored as CloudBinFile/<CloudType>/<CloudVersion>.bin under the
                    // application base directory, with both parts taken from the firmware record.
                    var cloudRoot = AppDomain.CurrentDomain.BaseDirectory + "CloudBinFile/";

                    var foldPath = cloudRoot + firmware.CloudType;

                    var filePath = foldPath + "/" + firmware.CloudVersion + ".bin";

                    // CloudType or CloudVersion holding separators or '..' could resolve
                    // elsewhere; both the folder and the file must resolve inside CloudBinFile or
                    // nothing is written.
                    if (!IsInsideFolder(cloudRoot, foldPath) || !IsInsideFolder(cloudRoot, filePath))
                    {
                        return binFilePath;
                    }

                    if (!Directory.Exists(foldPath))
                    {
                        Directory.CreateDirectory(foldPath);
                    }

                    binFilePath = filePath;

                    // An earlier copy with the same name is deleted before writing.
                    if (File.Exists(binFilePath))
                    {
                        File.Delete(binFilePath);
                    }

                    var totalLen = response.Length;

                    int bufferSize = 1024;

                    // The chunk count rounds up, e.g. 2500 bytes gives 3 chunks of 1024, 1024 and
                    // 452 bytes.
                    int readCount = (int)Math.Ceiling((totalLen * 1.0) / bufferSize);

                    int writtenCount = 0;

                    using (var fsWrite = new FileStream(binFilePath, FileMode.OpenOrCreate, FileAccess.Write))
                    {

                        for (var i = 0; i < readCount; i++)
                        {
                            // Checked before each chunk: on cancellation the partial file is
                            // closed and deleted, the path is cleared and the remaining chunks are
                            // skipped.
                            if (!_canDownFile)
                            {
                                fsWrite.Close();
                                fsWrite.Dispose();
                                File.Delete(binFilePath);
                                binFilePath = "";
                                break;
                            }

                            // writtenCount equals the loop index here, so only the last chunk
                            // takes the remainder; for 2500 bytes that is 2500 - 2 * 1024 = 452,
                            // and an exact multiple of 1024 ends with a full chunk.
                            var chunkLength = writtenCount == readCount - 1 ? response.Length - writtenCount * bufferSize : bufferSize;

                            await fsWrite.WriteAsync(response, writtenCount * bufferSize, chunkLength);

                            // writtenCount is incremented inside the initializer, so CurrentCount
                            // runs from 1 to TotalCount.
                            var eventArgs = new UpdateCloudBinFileEventArgs()
                            {
                                CurrentCount = ++writtenCount,
                                TotalCount = readCount
                            };

                            CloudBinFileProgressUpdateEvent.Raise(this, eventArgs);

                            // Blocks the thread for 100 ms after every chunk, so a 3-chunk file
                            // spends about 300 ms here besides the writes.
                            Thread.Sleep(100);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including one thrown by ThrowOnAnyError, leaves an empty path.
                binFilePath = "";
            }

            return binFilePath;
        }


        /// <summary>
        /// 获取Bin文件信息
        /// </summary>
        public async Task<CloudFirmWareBinInfo?> GetBinFileFromCloud(GetBinFileRequest dto)
        {
            // Null means no result: a non-200 status, missing data or any exception, which is
            // discarded without logging.
            CloudFirmWareBinInfo? cloudFirmWareBinInfo = null;

            try
            {
                var binFileUrl = BesstService.BesstApi + BesstService.GetBinFileAction;

                //创建restClient
                using var client = new RestClient(new RestClientOptions(binFileUrl)
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = BesstService.Timeout,
                });

                client.UseNewtonsoftJson(new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });

                //创建实例
                var request = new RestRequest();

                request.Method = Method.Post;

                // All seven parameters are always sent; a null or whitespace token or serial
                // number is sent as an empty string instead of being left out.
                request.AddParameter("token", string.IsNullOrWhiteSpace(dto.Token) ? "" : dto.Token);
                request.AddParameter("bt_sn", string.IsNullOrWhiteSpace(dto.BT_SN) ? "" : dto.BT_SN);
                request.AddParameter("dp_sn", string.IsNullOrWhiteSpace(dto.DP_SN) ? "" : dto.DP_SN);
                request.AddParameter("cr_sn", string.IsNullOrWhiteSpace(dto.CR_SN) ? "" : dto.CR_SN);
                request.AddParameter("sr_sn", string.IsNullOrWhiteSpace(dto.SR_SN) ? "" : dto.SR_SN);
                request.AddParameter("bst_sn", string.IsNullOrWhiteSpace(dto.BST_SN) ? "" : dto.BST_SN);
                request.AddParameter("iot_sn", string.IsNullOrWhiteSpace(dto.IOT_SN) ? "" : dto.IOT_SN);

                //Excute
                var response = await client.ExecuteAsync<CloudFirmWareBinInfo>(request);

                // With ThrowOnAnyError set, most failures reach the empty catch; this check also
                // turns a 200 reply without a parsable body into null.
                if (response != null && response.Data != null && response.StatusCode == HttpStatusCode.OK)
                {
                    cloudFirmWareBinInfo = response.Data;
                }
            }
            catch (Exception)
            {
            }

            return cloudFirmWareBinInfo;
        }


        /// <summary>
        /// 从云上获取Bin文件信息列表
        /// </summary>
        public async Task<Content?> GetBinFileFromCloudByList(GetBinFileByListRequest dto)
        {
            Content? content = null;

            try
            {
                // The query string is built by interpolation from dto's hardware version and
                // serial number plus the shared BesstService token.
                var upgradeListUrl = $"{BesstService.BesstApi}firmware/upgrade/list?hard_ver={dto.Hard_Ver}&sn={dto.SN}&token={BesstService.BesstToken}";

                //创建restClient
                using var client = new RestClient(new RestClientOptions(upgradeListUrl)
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = BesstService.Timeout,
                });

                client.UseNewtonsoftJson(new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });

                //创建实例
                var request = new RestRequest();

                request.Method = Method.Get;

                //Excute
                var response = await client.ExecuteAsync<CloudFirmWareBinInfoByList>(request);

                if (response != null && response.Data != null && response.StatusCode == HttpStatusCode.OK)
                {
                    // Only the first entry of Content is returned, or null when the list is empty;
                    // a null Content list throws inside FirstOrDefault and also ends in null
                    // through the catch.
                    content = response.Data.Content.FirstOrDefault();
                }
            }
            catch (Exception)
            {
            }

            return content;
        }


        /// <summary>
        /// 获取BIN文件信息
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public Task<BinFileInfo> GetBinFileInfo(byte[] buffer)
        {
            // Classifies by the third byte with the same ranges as BinFileCheck but reads no other
            // byte and changes no field; the buffer needs at least 3 bytes.
            var binFileInfo = new BinFileInfo();

            #region ==获取bin文件类型==

            //CAN_BIN
            if (buffer[2] > 0x80 && buffer[2] <= 0x9E)
            {
                binFileInfo.FileType = BinFileType.CAN_BIN;
            }
            //UART_BIN
            else if (buffer[2] > 0x00 && buffer[2] < 0x08)
            {
                binFileInfo.FileType = BinFileType.UART_BIN;
            }
            //UNKNOWN_BIN
            else if (buffer[2] != 0xFC)
            {
                // Third bytes outside both ranges other than 0xFC land here and no target type is
                // set, so TargetType keeps its default.
                binFileInfo.FileType = BinFileType.UNKNOWN_BIN;
            }

            #endregion

            #region ==获取目标类型==

            //CAN_BIN
            if (binFileInfo.FileType == BinFileType.CAN_BIN)
            {
                // Both 0x84 and 0x8F map to BT_TYPE; any other byte in 0x81..0x9E without a case
                // yields UNKNOWN_TYPE.
                switch (buffer[2])
                {
                    //SR_BIN
                    case 0x81:
                        binFileInfo.TargetType = BinTargetType.SR_TYPE;
                        break;
                    //CR_BIN
                    case 0x82:
                        binFileInfo.TargetType = BinTargetType.CR_TYPE;
                        break;
                    //DP_BIN
                    case 0x83:
                        binFileInfo.TargetType = BinTargetType.DP_TYPE;
                        break;
                    //BT_BIN
                    case 0x84:
                        binFileInfo.TargetType = BinTargetType.BT_TYPE;
                        break;
                    //BST_BIN
                    case 0x85:
                        binFileInfo.TargetType = BinTargetType.BST_TYPE;
                        break;
                    //IOT
                    case 0x89:
                        binFileInfo.TargetType = BinTargetType.IOT_TYPE;
                        break;
                    case 0x8F:
                        binFileInfo.TargetType = BinTargetType.BT_TYPE;
                        break;
                    //DBT_BIN
                    case 0x94:
                        binFileInfo.TargetType = BinTargetType.DBT_TYPE;
                        break;
                    //UNKNOWN_BIN
                    default:
                        binFileInfo.TargetType = BinTargetType.UNKNOWN_TYPE;
                        break;
                }
            }

            //UART_BIN
            if (binFileInfo.FileType == BinFileType.UART_BIN)
            {
                // Only 0x01..0x04 have cases; 0x05..0x07 are serial files with UNKNOWN_TYPE.
                switch (buffer[2])
                {
                    //CR_BIN
                    case 0x01:
                        binFileInfo.TargetType = BinTargetType.CR_TYPE;
                        break;
                    //DP_BIN
                    case 0x02:
                        binFileInfo.TargetType = BinTargetType.DP_TYPE;
                        break;
                    //BT_BIN
                    case 0x03:
                        binFileInfo.TargetType = BinTargetType.BT_TYPE;
                        break;
                    //BST_BIN
                    case 0x04:
                        binFileInfo.TargetType = BinTargetType.BST_TYPE;
                        break;
                    //UNKNOWN_BIN
                    default:
                        binFileInfo.TargetType = BinTargetType.UNKNOWN_TYPE;
                        break;
                }
            }

            // 0xFC matches none of the branches above, so this block sets both the file type and
            // the target for it.
            if (buffer[2] == 0xFC)
            {
                binFileInfo.FileType = BinFileType.CAN_BIN;
                binFileInfo.TargetType = BinTargetType.BST_TYPE;
            }

            #endregion

            return Task.FromResult(binFileInfo);
        }


        /// <summary>
        /// 批量上传认证接口
        /// </summary>
        /// <returns></returns>
        public static async Task<SyncResult?> AddProAuths(List<AddProAuthInput> addProAuthInputs)
        {
            // Static and independent of instance state; the default result has Result false and is
            // replaced only when the call succeeds.
            var syncResult = new SyncResult()
            {
                Result = false,
                Message = "",
            };

            try
            {
                var apiUrl = "http://proauth.example:9899/";
                var methodUrl = "sysProAuth/addsV2";

                var sendMessUrl = $"{apiUrl}{methodUrl}";

                //创建restClient
                var client = new RestClient(new RestClientOptions(sendMessUrl)
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = 10000,
                });

                client.UseNewtonsoftJson(new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });

                //创建实例
                var request = new RestRequest();

                request.Method = Method.Post;

                // The whole list is serialized with JsonConvert into one string and sent as the
                // single "inputs" parameter, separately from the client's serializer.
                string json = JsonConvert.SerializeObject(addProAuthInputs);

                request.AddParameter("inputs", json);

                //Excute POST
                var response = await client.ExecuteAsync<SyncAddProAuthsResult>(request);

                // Success needs a body, its Success flag and HTTP 200; the server's Data is then
                // returned as is, even if null. Thrown failures are swallowed and the default is
                // returned.
                if (response != null && response.Data != null && response.Data.Success && response.StatusCode == HttpStatusCode.OK)
                {
                    syncResult = response.Data.Data;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return syncResult;
        }


        /// <summary>
        /// 批量检查认证接口
        /// </summary>
        /// <returns></returns>
        public async Task<VerifyProAuthSyncResult?> VerifyProAuths(List<FirmWare> firmWares, int type)
        {
            // This default, with Result false and an empty output list, is returned whenever the
            // call throws or its reply does not pass the success check.
            var verifyProAuthSyncResult = new VerifyProAuthSyncResult()
            {
                Result = false,
                Message = "",
                VerifyProAuthOutputs = new List<VerifyProAuthOutput>(),
            };

            try
            {
                var apiUrl = "http://proauth.example:9899/";
                var methodUrl = "sysProAuth/verifyV2";

                var sendMessUrl = $"{apiUrl}{methodUrl}";

                //创建restClient
                var client = new RestClient(new RestClientOptions(sendMessUrl)
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = 10000,
                });

                client.UseNewtonsoftJson(new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });

                //创建实例
                var request = new RestRequest();

                request.Method = Method.Post;

                var verifyProAuthInputs = new List<VerifyProAuthInput>();

                // Only device, hardware version and software version of each firmware are sent; a
                // null list throws and yields the default result.
                foreach (var item in firmWares)
                {
                    var data = new VerifyProAuthInput
                    {
                        Device = item.Device,
                        HardwareVersion = item.HardwareVersion,
                        SoftwareVersion = item.SoftwareVersion,
                    };

                    verifyProAuthInputs.Add(data);
                }

                string json = JsonConvert.SerializeObject(verifyProAuthInputs);

                request.AddParameter("inputs", json);

                // type is passed on unchanged as a second parameter next to "inputs".
                request.AddParameter("type", type);

                //Excute POST
                var response = await client.ExecuteAsync<SyncVerifyProAuthsResult>(request);

                // Same success rule as AddProAuths; on success the server's Data replaces the
                // default, even if it is null.
                if (response != null && response.Data != null && response.Data.Success && response.StatusCode == HttpStatusCode.OK)
                {
                    verifyProAuthSyncResult = response.Data.Data;
                }
            }
            catch (Exception)
            {
            }

            return verifyProAuthSyncResult;
        }


        /// <summary>
        /// 获取BESST最新版本
        /// </summary>
        /// <returns></returns>
        public static async Task<UpgradeBesstBaseInfo?> GetBesstNewVersion()
        {
            // Starts with empty strings so callers get an object with empty fields when nothing is
            // found; sha256 is not set here.
            var upgradeBesstBaseInfo = new UpgradeBesstBaseInfo()
            {
                firmwareName = "",
                version = "",
                publishDate = "",
                remark = "",
                downloadUrl = "",
            };

            // 区分系统 OSPlatform.Windows：true windows系统  false：macos系统
            bool isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

            try
            {
                var url = "http://test.api.example/client/v2/firmware/upgrade/item/list";

                //创建restClient
                using var client = new RestClient(new RestClientOptions(url)
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = BesstService.Timeout,
                });

                client.UseNewtonsoftJson(new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });

                //创建实例
                var request = new RestRequest();

                request.Method = Method.Get;

                request.AddParameter("hard_ver", "");

                request.AddParameter("soft_ver", "");

                // The OS check selects which package list is requested: one name for Windows and
                // another for every other platform.
                request.AddParameter("ext_part_no", isWindows ? "besst_pro_windowx_64" : "besst_pro_macos");

                request.AddParameter("page", "0");

                request.AddParameter("pageSize", "10");

                //Excute
                var response = await client.ExecuteAsync<UpgradeBesstVersionInfo>(request);

                // A null Data throws at this line and is caught, which leaves the empty default.
                if (response != null && response.Data.content != null)
                {
                    // Only the first item is used; an empty list makes First throw, which also
                    // leaves the default.
                    var contentItem = response.Data.content.ToList().First();

                    if (contentItem != null)
                    {
                        upgradeBesstBaseInfo.firmwareName = contentItem.firmwareName;
                        upgradeBesstBaseInfo.version = contentItem.version;
                        upgradeBesstBaseInfo.publishDate = contentItem.publishDate;
                        upgradeBesstBaseInfo.remark = contentItem.remark;
                        upgradeBesstBaseInfo.downloadUrl = contentItem.downloadUrl;
                        upgradeBesstBaseInfo.sha256 = contentItem.sha256;
                    }
                }
            }
            catch (Exception)
            {
            }

            return upgradeBesstBaseInfo;
        }


        /// <summary>
        /// 下载最新版本软件
        /// </summary>
        /// <param name="updateUrl"></param>
        /// <param name="versionName"></param>
        /// <param name="sha256">更新列表给出的安装包SHA-256</param>
        /// <returns></returns>
        public static async Task<string?> DownBesstNewVersion(string updateUrl, string versionName, string sha256)
        {
            // Returns the saved path, or an empty string on a hash mismatch, a name that resolves
            // outside UpdatePackets, or any exception.
            var binFilePath = "";

            try
            {
                //创建restClient
                using var client = new RestClient(updateUrl);

                client.UseNewtonsoftJson(new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });

                var request = new RestRequest();

                request.Method = Method.Get;

                // This client is built from the URL alone, without the timeout and ThrowOnAnyError
                // options given to the other clients here.
                var response = await client.DownloadDataAsync(request);

                // 安装包须与更新列表的SHA-256一致
                if (!string.Equals(Convert.ToHexString(SHA256.HashData(response)), sha256, StringComparison.OrdinalIgnoreCase))
                {
                    // Convert.ToHexString gives uppercase hex, hence the case-insensitive
                    // comparison; a null sha256 never matches, so the download is discarded.
                    return binFilePath;
                }

                // 文件夹路径
                var foldPath = AppDomain.CurrentDomain.BaseDirectory + "UpdatePackets/";

                // versionName becomes the file name; the check below rejects names that resolve
                // outside UpdatePackets, such as ones containing '..'.
                var filePath = foldPath + $"/{versionName}";

                if (!IsInsideFolder(foldPath, filePath))
                {
                    return binFilePath;
                }

                if (!Directory.Exists(foldPath))
                {
                    Directory.CreateDirectory(foldPath);
                }

                binFilePath = filePath;

                // A file with the same name is replaced: it is deleted, then the full download is
                // written in one call.
                if (File.Exists(binFilePath))
                {
                    File.Delete(binFilePath);
                }

                // 写入文件
                File.WriteAllBytes(binFilePath, response);
            }
            catch (Exception)
            {
                // Any failure while hashing, checking or writing returns an empty path.
                binFilePath = "";
            }

            return binFilePath;
        }


        /// <summary>
        /// 判断路径是否位于指定文件夹内
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            // Both paths are made absolute with '.' and '..' resolved, then stripped of trailing
            // separators so "dir/" and "dir" compare equal.
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // The separator after the root keeps siblings with the same prefix out: root
            // /app/CloudBinFile accepts /app/CloudBinFile/x/1.bin but not
            // /app/CloudBinFile2/1.bin. The ordinal comparison is case-sensitive on every
            // platform.
            return full == root || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }


        /// <summary>
        /// 更改CAN下载的状态
        /// </summary>
        /// <param name="canDownFile"></param>
        public void UpdateCanDownFile(bool canDownFile)
        {
            // Passing false stops a running DownBinFileFromCloud before its next chunk and deletes
            // the partial file; the flag goes back to true when the next download starts.
            _canDownFile = canDownFile;
        }


        /// <summary>
        /// 获取git的版本信息
        /// </summary>
        /// <returns></returns>
        public async Task<string> ReadControlGitInfo()
        {
            // 此处返回基础数值
            var ctlGitInfo = string.Empty;

            try
            {
                // Returns an empty string if getGit throws, after logging the message.
                ctlGitInfo = await _canReadService.getGit();
            }
            catch (Exception ex)
            {
                Logger.LogError("【ReadControlGitInfo】发生错误：" + ex.Message);
            }

            return ctlGitInfo;
        }


        /// <summary>
        /// 存储忽略值
        /// </summary>
        /// <param name="ingoreInfoModel"></param>
        /// <returns></returns>
        public Task<bool> SaveIngoreInfo(IngoreInfoModel ingoreInfoModel)
        {
            var result = false;

            try
            {
                // Read-modify-write of one record under the fixed id "IngoreKey" that holds the
                // whole list; the unit of work is disposed when the block ends.
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var repository = uow.GetRepository<IngoreModel>();

                    //获取原来忽略的数组
                    var currentIngoreInfoList = repository.GetById("IngoreKey")?.Ingores ?? new List<IngoreInfoModel>();

                    // 存储部分数据
                    var existData = currentIngoreInfoList.FirstOrDefault(x => x.Code == ingoreInfoModel.Code);

                    // Entries are matched by Code; when several share a Code only the first is
                    // updated. A new entry is a copy of the input, not the input object itself.
                    if (existData == null)
                    {
                        var newData = new IngoreInfoModel()
                        {
                            Code = ingoreInfoModel.Code,
                            IsChecked = ingoreInfoModel.IsChecked,
                            CheckedTime = ingoreInfoModel.CheckedTime
                        };

                        currentIngoreInfoList.Add(newData);
                    }
                    else
                    {
                        existData.IsChecked = ingoreInfoModel.IsChecked;
                        existData.CheckedTime = ingoreInfoModel.CheckedTime;
                    }

                    var ingoreModel = new IngoreModel()
                    {
                        Ingores = currentIngoreInfoList
                    };

                    // The entire list is upserted under the same id, which creates the record on
                    // the first save.
                    repository.Upsert("IngoreKey", ingoreModel);

                    // True only when the upsert returned without throwing; any exception is logged
                    // and false is returned.
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("【SaveIngoreInfo】Error：" + ex.Message);
            }

            return Task.FromResult(result);
        }


        /// <summary>
        /// 获取忽略 信息集合
        /// </summary>
        /// <returns></returns>
        public Task<List<IngoreInfoModel>> GetIngoreInfoList()
        {
            List<IngoreInfoModel> ingoreInfoModelList = new List<IngoreInfoModel>();

            try
            {
                // Returns the stored list, or an empty list when the record or its list is missing
                // or the read throws.
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var repository = uow.GetRepository<IngoreModel>();

                    // 获取目前值
                    ingoreInfoModelList = repository.GetById("IngoreKey")?.Ingores ?? new List<IngoreInfoModel>();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("【GetIngoreInfoList】Error：" + ex.Message);
            }

            return Task.FromResult(ingoreInfoModelList);
        }


        /// <summary>
        /// 固件忽略表，保存固件忽略信息
        /// </summary>
        /// <returns></returns>
        public Task<bool> SaveFirmWareIngoreInfo(FirmWareIngoreInfoModel firmWareIngoreInfoModel)
        {
            var result = false;

            try
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    // Same pattern as SaveIngoreInfo but on FirmWareIngoreModel under the separate
                    // id "FirmWareIngoreKey", so the two lists are stored apart.
                    var repository = uow.GetRepository<FirmWareIngoreModel>();

                    //获取原来忽略的数组
                    var currentIngoreInfoList = repository.GetById("FirmWareIngoreKey")?.FirmWareIngores ?? new List<FirmWareIngoreInfoModel>();

                    // 存储部分数据
                    var existData = currentIngoreInfoList.FirstOrDefault(x => x.Code == firmWareIngoreInfoModel.Code);

                    if (existData == null)
                    {
                        var newData = new FirmWareIngoreInfoModel()
                        {
                            Code = firmWareIngoreInfoModel.Code,
                            IsChecked = firmWareIngoreInfoModel.IsChecked,
                            CheckedTime = firmWareIngoreInfoModel.CheckedTime
                        };

                        currentIngoreInfoList.Add(newData);
                    }
                    else
                    {
                        existData.IsChecked = firmWareIngoreInfoModel.IsChecked;
                        existData.CheckedTime = firmWareIngoreInfoModel.CheckedTime;
                    }

                    var ingoreModel = new FirmWareIngoreModel()
                    {
                        FirmWareIngores = currentIngoreInfoList
                    };

                    repository.Upsert("FirmWareIngoreKey", ingoreModel);

                    result = true;
                }
            }
            catch (Exception ex)
            {
                // The log tag here reads SaveIngoreInfo, so failures of both save methods carry
                // the same tag.
                Logger.LogError("【SaveIngoreInfo】Error：" + ex.Message);
            }

            return Task.FromResult(result);
        }


        /// <summary>
        /// 固件忽略表，获取忽略 信息集合
        /// </summary>
        /// <returns></returns>
        public Task<List<FirmWareIngoreInfoModel>> GetFirmWareIngoreInfoList()
        {
            List<FirmWareIngoreInfoModel> ingoreInfoModelList = new List<FirmWareIngoreInfoModel>();

            try
            {
                // Reads the firmware ignore list under "FirmWareIngoreKey"; it is empty when the
                // record is missing or the read throws.
                using (var uow = _unitOfWorkFactory.Create())
                {
                    var repository = uow.GetRepository<FirmWareIngoreModel>();

                    // 获取目前值
                    ingoreInfoModelList = repository.GetById("FirmWareIngoreKey")?.FirmWareIngores ?? new List<FirmWareIngoreInfoModel>();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("【GetFirmWareIngoreInfoList】Error：" + ex.Message);
            }

            return Task.FromResult(ingoreInfoModelList);
        }


        // 发送验证
        public async Task<VerifyFirmwareApplyResult?> VerifyFirmwareApplys(List<FirmWare> firmWares)
        {
            var syncResult = new VerifyFirmwareApplyResult()
            {
                Result = false,
                Message = ""
            };

            try
            {
                var userName = "";

                // The signed-in user's UserName is sent as the Email of every entry; it stays an
                // empty string when no user is stored.
                var userModel = await _appSession.GetUserFormDB();

                if (userModel != null)
                {
                    userName = userModel?.UserName!;
                }

                var apiUrl = "http://proauth.example:9899/";

                var methodUrl = "FirmWareApply/adds";

                var sendMessUrl = $"{apiUrl}{methodUrl}";

                //创建restClient
                using var client = new RestClient(new RestClientOptions(sendMessUrl)
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = 10000,
                });

                client.UseNewtonsoftJson(new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });

                //创建实例
                var request = new RestRequest();

                request.Method = Method.Post;

                var addProAuthInputs = new List<AddFirmWareApplyInput>();

                for (int i = 0; i < firmWares.Count; i++)
                {
                    var firmWare = firmWares[i];

                    // One entry per firmware with device, software and hardware version, current
                    // serial number and device type.
                    addProAuthInputs.Add(new AddFirmWareApplyInput()
                    {
                        Device = firmWare.Device,
                        Email = userName,
                        Software = firmWare.SoftwareVersion,
                        Hardware = firmWare.HardwareVersion,
                        SN = firmWare.CurrentSerialNumber,
                        Model = firmWare.DeviceType,
                    });

                }

                string json = JsonConvert.SerializeObject(addProAuthInputs);

                request.AddParameter("inputs", json);

                //Excute POST
                var response = await client.ExecuteAsync<SyncAddFirmwareApplysResult>(request);

                // Same success rule as AddProAuths; exceptions are dropped and the default with
                // Result false is returned.
                if (response != null && response.Data != null && response.Data.Success && response.StatusCode == HttpStatusCode.OK)
                {
                    syncResult = response.Data.Data;
                }
            }
            catch (Exception ex)
            {
                _ = ex.Message;
            }

            return syncResult;
        }


        // 发送邮箱
        public async Task<SyncResult?> SendEmailByFirmwareApply()
        {
            var syncResult = new SyncResult()
            {
                Result = false,
                Message = ""
            };

            try
            {
                string besstApi = BesstService.BesstApi;

                string emailSend = "email/send";

                string besstToken = BesstService.BesstToken;

                // The token goes into the query string of the request URL; this client gets no
                // custom JSON serializer, and the body is serialized by hand below.
                var options = new RestClientOptions($"{besstApi}{emailSend}?token={besstToken}")
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = BesstService.Timeout,
                };

                using var client = new RestClient(options);

                var request = new RestRequest();

                request.Method = Method.Post;

                var toAddress = "";

                // The user's UserName serves both as the recipient and as the name in the template
                // data; without a user both are empty strings.
                var userModel = await _appSession.GetUserFormDB();

                if (userModel != null)
                {
                    toAddress = userModel?.UserName!;
                }

                //构建数值

                var sendEmailDto = new SendEmailDto()
                {
                    ToAddresses = new List<string>() { toAddress },
                    Data = new EmailData()
                    {
                        Name = toAddress,
                        Time = DateTime.Now,
                    },
                    Template = "USER_FEEDBACK",
                    Subject = "Application for BESST Pro Product Certification",
                };

                // Serialized here with camelCase names and the yyyy/MM/dd format, so Time is sent
                // as a date without the time of day.
                string data = JsonConvert.SerializeObject(sendEmailDto, new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    DateFormatString = "yyyy/MM/dd"
                });

                request.AddHeader("Content-Type", "application/json; charset=utf-8");

                // The string already holds the serialized JSON and is attached as the body.
                request.AddJsonBody(data, "application/json");

                var response = await client.ExecuteAsync(request);

                // Result becomes true only when the response body is exactly empty; a null or
                // non-empty body, or any thrown error, leaves it false.
                if (response.Content == "")
                {
                    syncResult.Result = true;
                }
            }
            catch (Exception)
            {
            }

            return syncResult;
        }

    }
}
