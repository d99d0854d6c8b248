using ElneLia.Common;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    /// <summary>
    /// 固件信息
    /// </summary>
    public partial class FirmWare : ReactiveObject
    {

        /// <summary>
        /// 名称
        /// </summary>
        [Reactive]
        public partial string Name { get; set; }

        /// <summary>
        /// 当前设备的序列号
        /// </summary>
        [Reactive]
        public partial string CurrentSerialNumber { get; set; }

        /// <summary>
        /// 当前设备的软件版本号
        /// </summary>
        [Reactive]
        public partial string SoftwareVersion { get; set; }

        /// <summary>
        /// 当前设备的软件版本号+年月日
        /// </summary>
        [Reactive]
        public partial string SoftwareVersionToShow { get; set; }

        /// <summary>
        /// 硬件版本号
        /// </summary>
        [Reactive]
        public partial string HardwareVersion { get; set; }

        /// <summary>
        /// 是否已经加载
        /// </summary>
        [Reactive]
        public partial bool IsLoad { get; set; }

        /// <summary>
        /// 是否已经烧录
        /// </summary>
        [Reactive]
        public partial bool IsBurn { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        [Reactive]
        public partial DEVICE Device { get; set; }

        /// <summary>
        /// 最新更新
        /// </summary>
        [Reactive]
        public partial string LastUpdate { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        [Reactive]
        public partial string Path { get; set; }

        /// <summary>
        /// 目标序列号
        /// </summary>
        [Reactive]
        public partial string TargetSerialNumber { get; set; }

        /// <summary>
        /// 目标软件版本号
        /// </summary>
        [Reactive]
        public partial string TargetSoftwareVersion { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// 是否已经授权
        /// </summary>
        [Reactive]
        public partial bool IsAuth { get; set; }

        /// <summary>
        /// 固件类型
        /// </summary>
        [Reactive]
        public partial string CloudType { get; set; }

        /// <summary>
        /// 云固件名称
        /// </summary>
        [Reactive]
        public partial string CloudFile { get; set; }

        /// <summary>
        /// 云固件版本
        /// </summary>
        [Reactive]
        public partial string CloudVersion { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        [Reactive]
        public partial string CloudUpdateTime { get; set; }

        /// <summary>
        /// 发布消息
        /// </summary>
        [Reactive]
        public partial string CloudMessage { get; set; }

        /// <summary>
        /// 更新内容
        /// </summary>
        [Reactive]
        public partial string CloudNote { get; set; }

        /// <summary>
        /// 是否获取过云端文件
        /// </summary>
        public bool IsGetCloudFile { get; set; } = false;

        /// <summary>
        /// 文件校验码
        /// </summary>
        [Reactive]
        public partial string CheckSum { get; set; }

        /// <summary>
        /// 固件设备类型
        /// </summary>
        [Reactive]
        public partial string DeviceType { get; set; }
    }
}
