/*
 * Uploads firmware to the shared BSTDevice one packet at a time and turns each device reply into a
 * ResponseFirmware. uploadPacksAsync subscribes ProcessHexdata to the device's hex-data event,
 * then awaits handleFirmwareDataAsync for each packet in order, stopping at the first packet that
 * does not end with SUCCESS and Data 1. ProcessHexdata queues replies only while isHandleHexdata
 * is true. handleFirmwareDataAsync clears stale replies, sets that flag, writes the packet and
 * polls the queue until a reply is parsed or a ten-second timer clears the flag. Because each
 * packet is awaited before the next is sent, only one request uses the shared queue and flags at a
 * time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using ElneLia.BasePacket;
using ElneLia.Common;

namespace ElneLia
{
    public class HandlerFirmware
    {
        /// <summary>
        /// Optional progress callback; when set, it receives the packet total and how many packets
        /// have been uploaded so far.
        /// </summary>
        public DelegateUploadStatus uploadStatus = null;
        /// <summary>
        /// Static, so every instance of this class talks to the same device object.
        /// </summary>
        private static BSTDevice device = BSTDevice.GetSingleton();
        public delegate void DelegateUploadStatus(int total, int upload);

        /// <summary>
        /// Hex-string replies pushed by ProcessHexdata and drained by handleFirmwareDataAsync; it
        /// is emptied before each packet is written so that an old reply cannot answer a new
        /// packet.
        /// </summary>
        private ConcurrentQueue<string> hexdataCurrentQueue = new ConcurrentQueue<string>();
        /// <summary>
        /// Reply wait in milliseconds, used as the timer interval; 10000 gives each packet ten
        /// seconds.
        /// </summary>
        private int timeout = 10000;
        /// <summary>
        /// Gate for ProcessHexdata and loop condition for the reply wait; it is set before a write
        /// and cleared once a reply is parsed or the timer fires.
        /// </summary>
        private bool isHandleHexdata = false;

        /// <summary>
        /// Set when a packet starting with 0025 is sent and reset at the start of each upload;
        /// while it is set, packets starting with 0024 get an extra one-second wait that marks them
        /// successful.
        /// </summary>
        private bool isVelrivelFirmware = false;

        /// <summary>
        /// Event handler for device hex data: a reply that arrives while no request is waiting is
        /// dropped instead of queued. Exceptions are written to the console and swallowed.
        /// </summary>
        public void ProcessHexdata(string hexdata)
        {
            try
            {
                object lockObj = new object();
                lock (lockObj)
                {
                    if (isHandleHexdata == true)
                    {
                        hexdataCurrentQueue.Enqueue(hexdata);
                    }
                }
            }
            catch (Exception e) { Console.WriteLine(e.Message); }
        }


        /// <summary>
        /// 批量上传数据包
        /// </summary>
        /// <param name="packs"></param>
        /// <param name="total"></param>
        /// <param name="isCanBin"></param>
        /// <returns></returns>
        public async Task<FIRMWARE_RESULT> uploadPacksAsync(List<byte[]> packs, int total, bool isCanBin)
        {
            //如果不是connect  而且 最后一个包没有数据 那么就删除最后一个包
            if (!isCanBin && packs[total - 1].Length == 0)
            {
                // Reached only when the last packet is empty and isCanBin is false; the check
                // reads packs[total - 1], so total must lie between 1 and packs.Count.
                packs.RemoveAt(total - 1);
                total -= 1;
            }
            // Cleared per upload so that a 0025 packet from an earlier upload does not give this
            // upload's 0024 packets the extra wait.
            isVelrivelFirmware = false;
            // Replies reach the queue only while this handler is subscribed. Every return path
            // below removes it again, which works with a new delegate instance because delegates
            // with the same target and method compare equal.
            device.hexdataDelegate += new BSTDevice.DelegateHexData(ProcessHexdata);
            int count = 0;
            int i = 0;
            foreach (var request in packs)
            {
                // Packets go out strictly in order; the next one is not written until this one's
                // reply, timeout or failure is known.
                ResponseFirmware response = await handleFirmwareDataAsync(request);
                i = packs.IndexOf(request);
                // Only SUCCESS together with Data 1 counts; SUCCESS with any other Data value
                // falls through to the switch and ends in ERROR_UNKNOWN.
                if (response.RequestStatus == REQUEST_RESULT.SUCCESS && response.Data == 1)
                {
                    // Progress is reported once every 21 successful packets and after the last.
                    if (count >= 20 || i + 1 >= total)
                    {
                        // With count starting at 0, packets 1 to 20 raise count to 20 and the 21st
                        // reports (total, 21). A 5-packet upload raises count to 4 and reports
                        // only once, at 5 of 5.
                        count = 0;
                        if (uploadStatus != null)
                        {
                            uploadStatus(total, i + 1);
                        }
                    }
                    else
                    {
                        count++;
                    }
                    continue;
                }
                // The first failing packet ends the upload; packets after it are not sent.
                switch (response.RequestStatus)
                {
                    case REQUEST_RESULT.ERROR_TIME_OUT:
                        device.hexdataDelegate -= new BSTDevice.DelegateHexData(ProcessHexdata);
                        return FIRMWARE_RESULT.ERROR_TIME_OUT;
                    case REQUEST_RESULT.ERROR_SEND_FAIL:
                        device.hexdataDelegate -= new BSTDevice.DelegateHexData(ProcessHexdata);
                        // A failed write is reported as a partial upload.
                        return FIRMWARE_RESULT.ERROR_FAIL_UPLOATE_PART;
                    case REQUEST_RESULT.ERROR_DEVICE_OFFLINE:
                        device.hexdataDelegate -= new BSTDevice.DelegateHexData(ProcessHexdata);
                        return FIRMWARE_RESULT.ERROR_DEVICE_OFFLINE;
                    default:
                        device.hexdataDelegate -= new BSTDevice.DelegateHexData(ProcessHexdata);
                        return FIRMWARE_RESULT.ERROR_UNKNOWN;
                }
            }
            device.hexdataDelegate -= new BSTDevice.DelegateHexData(ProcessHexdata);
            return FIRMWARE_RESULT.SUCCESS;
        }

        /// <summary>
        /// 处理固件升级数据
        /// </summary>
        /// <param name="requestdata"></param>
        /// <returns></returns>
        public async Task<ResponseFirmware> handleFirmwareDataAsync(byte[] requestdata)
        {
            // One object per packet; it also serves as the lock shared by the timeout handler and
            // the parse loop below.
            ResponseFirmware response = new ResponseFirmware();
            try
            {
                if (device.isConnected())
                {
                    // An empty or null packet is not written; the call then only waits for a
                    // reply.
                    if (requestdata != null && requestdata.Length > 0)
                    {
                        // Drains replies left from earlier packets before writing, so the reply
                        // read below belongs to this packet.
                        string discard_data = string.Empty;
                        while (hexdataCurrentQueue.TryDequeue(out discard_data)) ;
                        // Set before the write so that a reply arriving straight after it is
                        // queued.
                        isHandleHexdata = true;
                        bool isSend = device.BytesWrite(requestdata);
                        response.RequestBuffer = requestdata;
                        // Work mode is read before any reopen below, and it decides whether the
                        // 0025 packet is written a second time.
                        bool isNeedSend25 = device._isOnWorkMode;
                        // Packets whose hex form starts with 0025 are not answered by a reply;
                        // success is set after a fixed six-second busy wait, unless the write failed.
                        if (Utils.MyConverts.ByteArrayToHexString(requestdata).Replace(" ", "").StartsWith("0025"))
                        {
                            // Gives later 0024 packets in this upload the one-second wait.
                            isVelrivelFirmware = true;
                            // Task.Run moves the spin off the caller's thread; the loop body only
                            // rewrites the same two fields until six seconds have passed.
                            await Task.Run(() =>
                            {
                                DateTime nowtiime = DateTime.Now;
                                while ((DateTime.Now - nowtiime).TotalSeconds < 6)
                                {
                                    response.RequestStatus = REQUEST_RESULT.SUCCESS;
                                    response.Data = 1;
                                }
                            });
                            if (isNeedSend25)
                            {
                                // In work mode the device is reopened and the same 0025 packet is
                                // written again, followed by another three-second wait; this write's
                                // result counts.
                                device.opendevice(false, 300);
                                isSend = device.BytesWrite(requestdata);
                                await Task.Run(() =>
                                {
                                    DateTime nowtiime = DateTime.Now;
                                    while ((DateTime.Now - nowtiime).TotalSeconds < 3)
                                    {
                                        response.RequestStatus = REQUEST_RESULT.SUCCESS;
                                        response.Data = 1;
                                    }
                                });
                            }
                            if (isSend == false)
                            {
                                response.RequestStatus = REQUEST_RESULT.ERROR_SEND_FAIL;
                            }
                            // Returns without starting the reply timer, so no device reply is read
                            // for a 0025 packet.
                            return response;
                        }
                        // A 0024 packet gets the wait only when a 0025 packet came earlier in this
                        // upload; otherwise it goes straight to the reply wait.
                        if (Utils.MyConverts.ByteArrayToHexString(requestdata).Replace(" ", "").StartsWith("0024"))
                        {
                            if (isVelrivelFirmware)
                            {
                                // This marks the response successful before the reply wait, so the
                                // timer below leaves that status in place even if no reply
                                // arrives; a 0x22 or 0x26 reply can still overwrite Data.
                                await Task.Run(() =>
                                {
                                    DateTime nowtiime = DateTime.Now;
                                    while ((DateTime.Now - nowtiime).TotalSeconds < 1)
                                    {
                                        response.RequestStatus = REQUEST_RESULT.SUCCESS;
                                        response.Data = 1;
                                    }
                                });
                            }
                        }
                        // A failed write returns at once without waiting for a reply.
                        if (isSend == false)
                        {
                            response.RequestStatus = REQUEST_RESULT.ERROR_SEND_FAIL;
                            return response;
                        }
                    }
                    else
                    {
                        // With nothing to send, the method still waits up to the timeout for a
                        // reply.
                        isHandleHexdata = true;
                    }

                    using System.Timers.Timer waitRequestTimer = new System.Timers.Timer();
                    waitRequestTimer.Interval = timeout;
                    // Fires after the timeout unless the parse loop stops it first. It reports a
                    // timeout only when no reply with SUCCESS and Data 1 is present, and it ends
                    // the loop either way.
                    waitRequestTimer.Elapsed += (f, i) =>
                    {
                        lock (response)
                        {
                            if (response.RequestStatus != REQUEST_RESULT.SUCCESS || response.Data != 1)
                            {
                                response.RequestStatus = REQUEST_RESULT.ERROR_TIME_OUT;
                            }
                            isHandleHexdata = false;
                            waitRequestTimer.Stop();
                        }
                    };
                    // Busy-polls the queue on a thread-pool thread until a 0x22 or 0x26 reply is
                    // parsed or the timer clears the flag.
                    await Task.Run(() =>
                    {
                        // The same lock as the timeout, so a reply being parsed is not marked as
                        // a timeout halfway.
                        var lockObj = response;
                        string hexdata = string.Empty;
                        waitRequestTimer.Start();
                        while (isHandleHexdata)
                        {
                            lock (lockObj)
                            {
                                // An empty queue just releases the lock and polls again.
                                if (!hexdataCurrentQueue.TryDequeue(out hexdata))
                                {
                                    continue;
                                }
                                response.Buffer = Utils.MyConverts.HexstrToBytes(hexdata);
                                response.Hex = hexdata;
                                // The first byte selects the layout; replies with any other head
                                // code are discarded and the wait goes on.
                                int headcode = Convert.ToInt32(Utils.MyConverts.ByteArrayToDecimal(response.Buffer.Take(1).ToArray()));
                                // A reply shorter than six hex characters makes this throw, and
                                // the outer catch then returns ERROR_UNKNOWN.
                                var padcode = hexdata.Substring(2, 4);
                                if (headcode == 0x022)
                                {
                                    // Layout for 0x22: byte 0 is the head, bytes 1-2 the Index,
                                    // byte 3 the data length, then that many data bytes. For
                                    // example, a length byte of 1 takes Data from byte 4 alone.
                                    int index = Convert.ToInt32(Utils.MyConverts.ByteArrayToDecimal(response.Buffer.Skip(1).Take(2).ToArray()));
                                    int length = Convert.ToInt32(Utils.MyConverts.ByteArrayToDecimal(response.Buffer.Skip(3).Take(1).ToArray()));
                                    response.HeadCode = headcode;
                                    response.Index = index;
                                    response.Data = Convert.ToInt32(Utils.MyConverts.ByteArrayToDecimal(response.Buffer.Skip(4).Take(length).ToArray()));
                                    response.RequestStatus = REQUEST_RESULT.SUCCESS;
                                    // Stopping the timer and clearing the flag together end the
                                    // loop with this reply as the result.
                                    waitRequestTimer.Stop();
                                    isHandleHexdata = false;
                                }
                                else if (headcode == 0x026)
                                {
                                    response.HeadCode = headcode;
                                    // Layout for 0x26 matches 0x22, except that bytes 1-2 go to
                                    // Crc instead of Index.
                                    response.Crc = Convert.ToInt32(Utils.MyConverts.ByteArrayToDecimal(response.Buffer.Skip(1).Take(2).ToArray()));
                                    int length = Convert.ToInt32(Utils.MyConverts.ByteArrayToDecimal(response.Buffer.Skip(3).Take(1).ToArray()));
                                    response.Data = Convert.ToInt32(Utils.MyConverts.ByteArrayToDecimal(response.Buffer.Skip(4).Take(length).ToArray()));
                                    response.RequestStatus = REQUEST_RESULT.SUCCESS;
                                    waitRequestTimer.Stop();
                                    isHandleHexdata = false;
                                }
                            }
                        }
                    });
                    return response;
                }
                else
                {
                    // Nothing is written when the device is not connected.
                    response.RequestStatus = REQUEST_RESULT.ERROR_DEVICE_OFFLINE;
                    return response;
                }
            }
            catch (System.Exception e)
            {
                // Any exception becomes ERROR_UNKNOWN, including one from the reply parser inside
                // Task.Run, which await rethrows here.
                response.RequestStatus = REQUEST_RESULT.ERROR_UNKNOWN;
                return response;
            }
        }
    }
}
