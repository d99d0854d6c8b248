/*
 * Builds single tool commands, sends them to the shared BSTDevice and reads back a text reply. The
 * static factories produce RequestTool values. writeToolCmd wraps a request into a command with
 * PacketParse.buildRequestData and writes it. It then either returns the request's preset message
 * at once or waits up to 100 ms for a reply that starts with the command code. Replies reach
 * packetCurrentQueue through ProcessPacket. writeToolCmd subscribes it to the CTL voltage event
 * for USB_CMD_GET_CTL_VOL and to the general hex-data event otherwise, and unsubscribes it on
 * every return path.
 */
using ElneLia.Utils;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using ElneLia.BasePacket;
using ElneLia.Common;

namespace ElneLia
{
    public class HandlerTool
    {
        /// <summary>
        /// Reply hex strings queued by ProcessPacket and consumed by writeToolCmd; cleared before
        /// each write.
        /// </summary>
        private ConcurrentQueue<string> packetCurrentQueue = new ConcurrentQueue<string>();
        /// <summary>
        /// Reply wait in milliseconds, used as the timer interval.
        /// </summary>
        private int timeout = 100;
        /// <summary>
        /// Gate for ProcessPacket and loop condition for the reply wait.
        /// </summary>
        private bool isHandlePacket = false;
        private static BSTDevice device = BSTDevice.GetSingleton();
        /// <summary>
        /// 唤醒
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static RequestTool wakeUp(string hex)
        {
            // An empty hex argument selects the default payload; a null argument throws
            // NullReferenceException at Equals.
            return new RequestTool(USB_CMD.USB_CMD_VELRIVEL_KEY, "USB controller woken up", hex.Equals("") ? "01010000" : hex);
        }
        /// <summary>
        /// 重置
        /// </summary>
        /// <returns></returns>
        public static RequestTool reset()
        {
            // The payload is fixed, so this request carries no caller data.
            return new RequestTool(USB_CMD.USB_CMD_VELRIVEL_REST, "USB controller reset sucessful", "00000000");
        }
        /// <summary>
        /// 设置模式
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static RequestTool switchModel(string mode)
        {
            // mode is followed by six zero characters, so a two-character mode gives an
            // eight-character payload like the other factories.
            return new RequestTool(USB_CMD.USB_CMD_PC_MODEL, "Switch completed", mode + "000000");
        }


        /// <summary>
        /// Event handler: hex strings are queued only while a request is waiting for its reply, and
        /// all others are dropped. Exceptions are written to the console and swallowed.
        /// </summary>
        public void ProcessPacket(string hexdata)
        {
            try
            {
                object lockObj = new object();
                lock (lockObj)
                {
                    if (isHandlePacket == true)
                    {
                        packetCurrentQueue.Enqueue(hexdata);
                    }
                }
            }
            catch (Exception e) { Console.WriteLine(e.Message); }
        }

        /// <summary>
        /// 处理工装通讯
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<ResponseTool> writeToolCmd(RequestTool request)
        {
            string tagetvalue;
            System.Timers.Timer waitRequestTimer;
            if (request.UsbCommand == USB_CMD.USB_CMD_GET_CTL_VOL)
            {
                // USB_CMD_GET_CTL_VOL replies arrive on their own event, so the handler is
                // attached there instead of to the general one; each return path detaches it from
                // the same event.
                device.hexCTLVolData += new BSTDevice.DelegateHexCTLVolData(ProcessPacket);
            }
            else
            {
                device.hexdataDelegate += new BSTDevice.DelegateHexData(ProcessPacket);
            }
            // Starts as a send failure; the paths below overwrite the status and message.
            ResponseTool response = new ResponseTool(REQUEST_RESULT.ERROR_SEND_FAIL, string.Empty, string.Empty);
            try
            {
                if (device.isConnected())
                {
                    // Header and index are 00, the command code goes in as two uppercase hex
                    // digits, request.Hex fills the command body, and the data part is empty.
                    string command = PacketParse.buildRequestData((0).ToString("X2"), ((int)request.UsbCommand).ToString("X2"), (0).ToString("X2"), request.Hex, "");
                    // Replies are matched by this prefix: a reply must begin with the same two hex
                    // digits as the command code.
                    tagetvalue = ((int)request.UsbCommand).ToString("X2");
                    System.Threading.Thread.Sleep(5);
                    int size = 0;
                    byte[] requestBytes = MyConverts.GetBytes(command, ref size);
                    // Old replies are drained next, so one from an earlier request cannot match
                    // this one.
                    String hexstr = string.Empty;
                    while (packetCurrentQueue.TryDequeue(out hexstr)) ;
                    // Set before the write, so a reply that comes back at once is kept.
                    isHandlePacket = request.ResponseMessage.Equals("");
                    // A request with a preset ResponseMessage leaves the gate closed, so nothing
                    // is queued for it and only the write result matters.
                    if (device.BytesWrite(requestBytes) == false)
                    {
                        response.ResponseMessage = "USB cmdHexString send fail";
                        response.RequestStatus = REQUEST_RESULT.ERROR_SEND_FAIL;
                        if (request.UsbCommand == USB_CMD.USB_CMD_GET_CTL_VOL)
                        {
                            device.hexCTLVolData -= new BSTDevice.DelegateHexCTLVolData(ProcessPacket);
                        }
                        else
                        {
                            device.hexdataDelegate -= new BSTDevice.DelegateHexData(ProcessPacket);
                        }
                        return response;
                    }
                    // A preset message means no reply is read: the write alone counts as success,
                    // and the preset text is returned.
                    if (!request.ResponseMessage.Equals(""))
                    {
                        response.ResponseMessage = request.ResponseMessage;
                        response.RequestStatus = REQUEST_RESULT.SUCCESS;
                        if (request.UsbCommand == USB_CMD.USB_CMD_GET_CTL_VOL)
                        {
                            device.hexCTLVolData -= new BSTDevice.DelegateHexCTLVolData(ProcessPacket);
                        }
                        else
                        {
                            device.hexdataDelegate -= new BSTDevice.DelegateHexData(ProcessPacket);
                        }
                        return response;
                    }
                    //计时器设为100ms
                    waitRequestTimer = new System.Timers.Timer();
                    // The timer is started inside the loop below, so the 100 ms count begins once
                    // polling starts.
                    waitRequestTimer.Interval = timeout;
                    // On expiry the loop is stopped and a timeout is reported, unless a matching
                    // reply has already set SUCCESS.
                    waitRequestTimer.Elapsed += (f, i) =>
                    {
                        // A reply already accepted keeps its success status.
                        if (response.RequestStatus == REQUEST_RESULT.SUCCESS)
                        {
                            return;
                        }
                        isHandlePacket = false;
                        waitRequestTimer.Stop();
                        response.ResponseMessage = "USB Waiting HexResponse Timeout";
                        response.RequestStatus = REQUEST_RESULT.ERROR_TIME_OUT;
                    };
                    // Busy-polls the queue on a thread-pool thread until a matching reply is
                    // parsed or the timer clears the flag.
                    await Task.Run(() =>
                    {
                        var lockObj = new Object();
                        string hexdata = string.Empty;
                        while (isHandlePacket)
                        {
                            waitRequestTimer.Start();
                            if (packetCurrentQueue.Count > 0)
                            {
                                bool isFind = false;
                                lock (lockObj)
                                {
                                    isFind = packetCurrentQueue.TryDequeue(out hexdata);
                                }
                                // A failed TryDequeue leaves hexdata null, so that pass is
                                // skipped.
                                if (hexdata == null) { continue; }
                                // Replies with another prefix are discarded and polling continues.
                                if (isFind && hexdata.StartsWith(tagetvalue))
                                {
                                    response.OriginalData = hexdata;
                                    // Hex characters 6-7 give the data length in bytes, and the
                                    // data starts at character 8. For example, 03 there takes six
                                    // characters, which removeZero strips of trailing 00 pairs
                                    // before the ASCII conversion.
                                    string data = removeZero(hexdata.Substring(8, Convert.ToInt32(hexdata.Substring(6, 2), 16) * 2));
                                    response.ResponseMessage = MyConverts.HexStringToAscii(data).Replace("\0", "");
                                    response.RequestStatus = REQUEST_RESULT.SUCCESS;
                                    isHandlePacket = false;
                                    waitRequestTimer.Stop();
                                }
                            }
                        }
                    });
                    waitRequestTimer.Dispose();
                    if (request.UsbCommand == USB_CMD.USB_CMD_GET_CTL_VOL)
                    {
                        device.hexCTLVolData -= new BSTDevice.DelegateHexCTLVolData(ProcessPacket);
                    }
                    else
                    {
                        device.hexdataDelegate -= new BSTDevice.DelegateHexData(ProcessPacket);
                    }
                    return response;
                }
                // Reached when the device is not connected; nothing is written.
                response.ResponseMessage = "Unable to find USB device ";
                response.RequestStatus = REQUEST_RESULT.ERROR_DEVICE_OFFLINE;
                if (request.UsbCommand == USB_CMD.USB_CMD_GET_CTL_VOL)
                {
                    device.hexCTLVolData -= new BSTDevice.DelegateHexCTLVolData(ProcessPacket);
                }
                else
                {
                    device.hexdataDelegate -= new BSTDevice.DelegateHexData(ProcessPacket);
                }
                return response;
            }
            catch (System.Exception error)
            {
                // Any exception, including one from parsing a reply inside Task.Run, is reported
                // as ERROR_UNKNOWN with its message.
                response.ResponseMessage = "Unknow error " + error.Message;
                response.RequestStatus = REQUEST_RESULT.ERROR_UNKNOWN;
                if (request.UsbCommand == USB_CMD.USB_CMD_GET_CTL_VOL)
                {
                    device.hexCTLVolData -= new BSTDevice.DelegateHexCTLVolData(ProcessPacket);
                }
                else
                {
                    device.hexdataDelegate -= new BSTDevice.DelegateHexData(ProcessPacket);
                }
                return response;
            }
        }

        /// <summary>
        /// Strips trailing 00 bytes from a hex string. Empty input returns empty, and a string
        /// with no trailing 00 is returned unchanged.
        /// </summary>
        private string removeZero(string hexStr)
        {
            // Holds the result trimmed so far; for an all-zero input it ends up empty.
            string newHexStr = string.Empty;
            if (!hexStr.Equals(""))
            {
                // Walks byte pairs from the end: for 414200 it trims the 00 at pair 2, finds 42 at
                // pair 1 and returns 4142. An odd final character is never examined, and it is
                // dropped when a non-zero pair is found.
                for (int i = hexStr.Length / 2 - 1; i >= 0; i--)
                {
                    if (hexStr.Substring(2 * i, 2).Equals("00"))
                    {
                        newHexStr = hexStr.Substring(0, 2 * i);
                        continue;
                    }
                    else
                    {
                        return hexStr.Substring(0, 2 * i + 2);
                    }
                }
            }
            else
            {
                return newHexStr;
            }
            return newHexStr;
        }
    }
}
