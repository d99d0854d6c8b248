using ReactiveUI.SourceGenerators;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    /// <summary>
    /// 客制化参数信息
    /// </summary>
    public partial class CustomerParmeterInfo : ReactiveUI.ReactiveObject
    {
        /// <summary>
        /// 档位名称
        /// </summary>
        [Reactive]
        public partial string GearName { get; set; }

       
        /// <summary>
        /// 档位编号
        /// </summary>
       [Reactive]
        public partial int GearIndex { get; set; }

        /// <summary>
        /// 参数名称
        /// </summary>
        [Reactive]
        public partial string ParaInfoName { get; set; }

        /// <summary>
        /// 参数编号
        /// </summary>
        [Reactive]
        public partial int ParaInfoIndex { get; set; }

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
