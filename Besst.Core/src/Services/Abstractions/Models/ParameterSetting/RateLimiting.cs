/*
 * Describes one selectable rate-limit option as a reactive object, so bindings are notified when
 * Index, Value, Name or IsValid change.
 */
using ReactiveUI.SourceGenerators;
using System;

namespace Besst.Core.Services.Abstractions.Models.ParameterSetting
{
    /// <summary>
    /// 速度限制，开启速度限制，速度限制在苛刻条件下输出，上线的百分比例
    /// </summary>
    public partial class RateLimiting : ReactiveUI.ReactiveObject
    {
        /// <summary>
        /// 序号
        /// </summary>
        [Reactive]
        public partial float Index { get; set; }

        /// <summary>
        /// 数值
        /// </summary>
        [Reactive]
        public partial float Value { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Reactive]
        public partial string Name { get; set; }

        /// <summary>
        /// 是否可以调速
        /// </summary>
        [Reactive]
        public partial bool IsValid { get; set; }

        /// <summary>
        /// Returning Name lets list controls and string formatting show the option's label instead
        /// of the type name; a null Name yields null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
