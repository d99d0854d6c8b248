using ReactiveUI.SourceGenerators;
using System;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    /// <summary>
    /// 速度限制，开启速度限制，速度限制在苛刻条件下输出，上线的百分比例
    /// </summary>
    public partial class SpeedLimit : ReactiveUI.ReactiveObject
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
        /// 握力设置中、选项按钮显示的名称
        /// 握力设置中、滑块按钮显示的名称
        /// </summary>
        [Reactive]
        public partial string SliderName { get; set; }
        /// <summary>
        /// 索引
        /// </summary>
        [Reactive]
        public partial int Index { get; set; }

        /// <summary>
        /// 设置按钮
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
