using ReactiveUI.SourceGenerators;
using System;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    /// <summary>
    /// 起步速度/助力比
    /// </summary>
    public partial class StartAcceleration : ReactiveUI.ReactiveObject
    {
        /// <summary>
        /// 选项表头/标尺显示长度
        /// </summary>
        [Reactive]
        public partial int Width { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Reactive]
        public partial string Name { get; set; }

        /// <summary>
        /// 索引
        /// </summary>
        [Reactive]
        public partial int Index { get; set; }

        /// <summary>
        /// 是选项按钮还是滑块
        /// 0 = 选项按钮
        /// 1 = 滑块
        /// </summary>
        [Reactive]
        public partial int Controller { get; set; }

        /// <summary>
        /// 参数可调最小值
        /// </summary>
        [Reactive]
        public partial double Min { get; set; }

        /// <summary>
        /// 参数可调最大值
        /// </summary>
        [Reactive]
        public partial double Max { get; set; }

        /// <summary>
        /// 当前值
        /// </summary>
        [Reactive]
        public partial int Value { get; set; }

        /// <summary>
        /// 原始值
        /// </summary>
        [Reactive]
        public partial int OldValue { get; set; }

        /// <summary>
        /// 参数是否需要在客户端展示
        /// </summary>
        [Reactive]
        public partial bool IsShow { get; set; }

    }
}
