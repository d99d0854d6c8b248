using Besst.Core.DataAccess.Models;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.FirmWare;
using ElneLia.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Besst.Core.Services.Abstractions.FirmWares
{
    /// <summary>
    /// 固件服务接口
    /// </summary>
    public interface IFirmWareService : IDriverService
    {
        /// <summary>
        /// 检查bin文件
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        Task<BinFileCheckResult> BinFileCheck(byte[] buffer);

        /// <summary>
        /// 为了发送256字节，将最开始那256个字节取出来，前2个字节赋为0xAC 0xDC，后面的字节均赋为0
        /// 然后数据封包，每256字节封一个数据包，并把第256个字节赋为0xBB，作为结束标志
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        List<byte[]> ConvertBufferToPacketList(byte[] buffer);

        /// <summary>
        /// Sends the packets built by ConvertBufferToPacketList in list order, so the header packet
        /// goes first; the FIRMWARE_RESULT value reports how the transfer ended.
        /// </summary>
        Task<FIRMWARE_RESULT> UplodaFileFromLocalToBeest(FirmWare firmWare, List<byte[]> binFilePacketList);

        /// <summary>
        /// 从蓝牙盒子读取 SerialNum 和Soft Ver info
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        Task<SerialNumSoftVerInfo> ReadSerialNumSoftVerInfo(DEVICE target);

        /// <summary>
        /// 取消固件升级
        /// </summary>
        void CancelFromBeestToFirmWareProgress();

        /// <summary>
        /// ControlGitInfo读取
        /// </summary>
        /// <returns></returns>
        Task<string> ReadControlGitInfo();

        /// <summary>
        /// Raised as packets move from the local file to the Bluetooth box; handlers may run off
        /// the UI thread.
        /// </summary>
        event EventHandler<UpdateFromLocalToBeestEventArgs> FromLocalToBeestProgressUpdateEvent;

        /// <summary>
        /// Raised while the box writes the firmware onward to the target device;
        /// CancelFromBeestToFirmWareProgress stops this stage.
        /// </summary>
        event EventHandler<UpdateBeestToFirmWareEventArgs> FromBeestToFirmWareProgressUpdateEvent;

        /// <summary>
        /// Reports progress of DownBinFileFromCloud, which is separate from the two device-transfer
        /// events.
        /// </summary>
        event EventHandler<UpdateCloudBinFileEventArgs> CloudBinFileProgressUpdateEvent;

        /// <summary>
        /// Carries text updates during a download, separate from the numeric progress events.
        /// </summary>
        event EventHandler<UpdateDownTextEventArgs> DownTextUpdateEvent;

        /// <summary>
        /// 从云下载bin文件
        /// </summary>
        /// <param name="firmware"></param>
        /// <returns></returns>
        Task<string> DownBinFileFromCloud(FirmWare firmware);

        /// <summary>
        /// 获取云的BinFile
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        Task<CloudFirmWareBinInfo> GetBinFileFromCloud(GetBinFileRequest dto);

        /// <summary>
        /// 根据列表获取云的binFile
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        Task<Content> GetBinFileFromCloudByList(GetBinFileByListRequest dto);

        /// <summary>
        /// 获取bin文件info
        /// </summary>
        /// <param name="buffer">文件byte[]</param>
        /// <returns></returns>
        Task<BinFileInfo> GetBinFileInfo(byte[] buffer);

        /// <summary>
        /// 验证firmware是否需要车主授权
        /// SR、DP、BST、IOT、DBT, BT5.2及以上，且是UART类型文件需要车主授权码
        ///MOT ic的BT，SR，DP文件不需要授权码
        /// IOT文件都需要授权码
        ///SR、DP 为GD的文件不需要授权码
        ///SR、DP 为NORDIC的文件需要授权码
        /// BT GD需要授权码，SR DP 要根据具体分区规则看, IOT、DBT、BST要， CR NORDIC需要授权码
        /// 其他都不需要授权码
        /// </summary>
        /// <param name="firmWares"></param>
        /// <param name="type">0 升级; 1 读取固件</param>
        /// <returns></returns>
        Task<VerifyProAuthSyncResult> VerifyProAuths(List<FirmWare> firmWares, int type);

        /// <summary>
        /// 更新是否可以下载文件
        /// </summary>
        /// <param name="canDownFile"></param>
        void UpdateCanDownFile(bool canDownFile);

        /// <summary>
        /// 保存忽略信息
        /// </summary>
        /// <param name="ingoreInfoModel"></param>
        /// <returns></returns>
        Task<bool> SaveIngoreInfo(IngoreInfoModel ingoreInfoModel);

        /// <summary>
        /// 获取忽略信息列表
        /// </summary>
        /// <returns></returns>
        Task<List<IngoreInfoModel>> GetIngoreInfoList();

        /// <summary>
        /// 保存固件忽略信息
        /// </summary>
        /// <param name="firmWareIngoreInfoModel"></param>
        /// <returns></returns>
        Task<bool> SaveFirmWareIngoreInfo(FirmWareIngoreInfoModel firmWareIngoreInfoModel);

        /// <summary>
        /// 获取固件忽略信息列表
        /// </summary>
        /// <returns></returns>
        Task<List<FirmWareIngoreInfoModel>> GetFirmWareIngoreInfoList();

        /// <summary>
        /// 验证固件申请
        /// </summary>
        /// <param name="firmWares"></param>
        /// <returns></returns>
        Task<VerifyFirmwareApplyResult> VerifyFirmwareApplys(List<FirmWare> firmWares);

        /// <summary>
        /// 发送固件申请邮件
        /// </summary>
        /// <returns></returns>
        Task<SyncResult> SendEmailByFirmwareApply();
    }
}
