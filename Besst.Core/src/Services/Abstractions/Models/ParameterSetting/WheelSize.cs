using ReactiveUI.SourceGenerators;
using System;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    /// <summary>
    /// 车轮大小
    /// 可自动校正车架车轮大小表，或手动调整车轮大小
    /// </summary>
    public partial class WheelSize : ReactiveUI.ReactiveObject
    {
        /// <summary>
        /// 序号
        /// </summary>
        [Reactive]
        public partial double Index { get; set; }

        /// <summary>
        /// 英寸
        /// </summary>
        [Reactive]
        public partial float Inch { get; set; }

        /// <summary>
        /// 默认选择档位
        /// </summary>
        [Reactive]
        public partial bool IsDefault { get; set; }

    }
}
