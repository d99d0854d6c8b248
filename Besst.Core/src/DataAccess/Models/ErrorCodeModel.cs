using System.Collections.Generic;

namespace Besst.Core.DataAccess.Models
{
    public class ErrorCodeModel
    {
        public List<ErrorCodeInfoModel> ErrorCodes { get; set; }

    }
    /// <summary>
    /// Same fields as AllErrorCodeInfoModel minus Weight and Language, so a change to a shared
    /// field belongs in both.
    /// </summary>
    public class ErrorCodeInfoModel 
    {
        
        public int Id { get; set; }

        ///<summary>
        /// 编号
        ///</summary>
        public int Code { get; set; }

        ///<summary>
        /// 标题
        ///</summary>
        public string Name { get; set; }

        ///<summary>
        /// 备注
        ///</summary>
        public string Remark { get; set; }

        ///<summary>
        /// 故障描述
        ///</summary>
        public string Desc { get; set; }

        ///<summary>
        /// 解决方案
        ///</summary>
        public List<string> Solution { get; set; }

        ///<summary>
        /// 可能故障对象
        ///</summary>
        public string Target { get; set; }

        public string File { get; set; }

        public string Video { get; set; }
    }
}
