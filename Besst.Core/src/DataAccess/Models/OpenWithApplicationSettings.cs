/*
 * Holds the application chosen for each file extension; Empty builds a new, separate instance on
 * every access.
 */
using System;
using System.Collections.Generic;

namespace Besst.Core.DataAccess.Models
{
    /// <summary>
    /// 打开方式，使指定应用程序
    /// </summary>
    public class OpenWithApplicationSettings
    {
        /// <summary>
        /// 是空的设置
        /// </summary>
        public static OpenWithApplicationSettings Empty => new OpenWithApplicationSettings();

        /// <summary>
        /// 设置
        /// </summary>
        public Dictionary<string, Application> ApplicationByExtension { get; set; }

        public OpenWithApplicationSettings()
        {
            // Keys compare ordinally ignoring case, so ".PDF" and ".pdf" reach one entry;
            // assigning another dictionary through the setter drops this comparer.
            ApplicationByExtension = new Dictionary<string, Application>(StringComparer.OrdinalIgnoreCase);
        }
    }
}
