/*
 * Declares notify-frame parsing that runs between StartParseNotityCan and StopParseNotityCan,
 * reporting results through NotifyParsedEvent.
 */
using ElneLia;
using ElneLia.Common;
using Besst.Core.Services.CanDataAnalysis.CanReadAndWrite;
using System.Collections.Concurrent;

namespace Besst.Core.Services.Abstractions.CanResponse
{
    /// <summary>
    /// notify帧解析
    /// </summary>
    public interface INotityService
    {
        /// <summary>
        /// Float values keyed by string, held in a ConcurrentDictionary, which supports access from
        /// several threads at once.
        /// </summary>
        ConcurrentDictionary<string, float> Concurrent { get; }

        /// <summary>
        /// 开始解析notify帧数据
        /// </summary>
        void StartParseNotityCan();

        /// <summary>
        /// 停止解析notify帧数据
        /// </summary>
        void StopParseNotityCan();

        /// <summary>
        /// notify事件
        /// </summary>
        event System.EventHandler<GetNotifyParsedEventArgs> NotifyParsedEvent;
    }
}
