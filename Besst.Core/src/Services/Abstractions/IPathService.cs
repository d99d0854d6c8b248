/*
 * Declares path helpers for combining, splitting and relating paths, plus trimming separators from
 * either end.
 */
using Besst.Core.Services.Abstractions.Models.Enums;
using System.Collections.Generic;

namespace Besst.Core.Services.Abstractions
{
    /// <summary>
    /// 系统路径处理
    /// </summary>
    public interface IPathService
    {
        /// <summary>
        /// Takes a read-only list of paths and returns one directory as their common root.
        /// </summary>
        string GetCommonRootDirectory(IReadOnlyList<string> paths);

        string Combine(string path1, string path2);

        string GetRelativePath(string relativeTo, string path);

        string GetParentDirectory(string path);

        string GetFileNameWithoutExtension(string path);

        string GetFileName(string path);

        string GetExtension(string path);

        string RightTrimPathSeparators(string path);

        string LeftTrimPathSeparators(string relativePath);
    }
}
