using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Besst.Core.Services.Environment.Interfaces
{
    /// <summary>
    /// 正则表达式服务
    /// </summary>
    public interface IRegexService
    {
        /// <summary>
        /// 检查是否匹配
        /// </summary>
        /// <param name="input"></param>
        /// <param name="pattern"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        bool CheckIfMatches(string input, string pattern, RegexOptions options);

        /// <summary>
        /// 获得匹配的字符串
        /// </summary>
        /// <param name="input"></param>
        /// <param name="pattern"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        IList<Match> GetMatches(string input, string pattern, RegexOptions options);

        /// <summary>
        /// 替换字符串
        /// </summary>
        /// <param name="input"></param>
        /// <param name="pattern"></param>
        /// <param name="replacement"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        string Replace(string input, string pattern, string replacement, RegexOptions options);

        /// <summary>
        /// 验证正则表达式是否可以用
        /// </summary>
        /// <param name="regex"></param>
        /// <returns></returns>
        bool ValidateRegex(string regex);
    }
}
