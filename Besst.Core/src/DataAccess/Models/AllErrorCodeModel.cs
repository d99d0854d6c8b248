/*
 * Two plain data classes. AllErrorCodeModel wraps a list of AllErrorCodeInfoModel entries. Each
 * entry holds an error code's number and text fields, a list of solution strings, file and video
 * strings, a weight and a language string. Neither class does anything beyond storing properties.
 */
using System.Collections.Generic;

namespace Besst.Core.DataAccess.Models
{
    public class AllErrorCodeModel
    {
        public List<AllErrorCodeInfoModel> ErrorCodes { get; set; }
        /// <summary>
        /// The empty constructor does not create the list, so ErrorCodes stays null until a caller
        /// or deserializer assigns it.
        /// </summary>
        public AllErrorCodeModel()
        {

        }
    }
    public class AllErrorCodeInfoModel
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
        /// 可能故障对象
        ///</summary>
        public string Target { get; set; }

        ///<summary>
        /// 解决方案
        ///</summary>
        public List<string> Solution { get; set; }

        public string File { get; set; }

        public string Video { get; set; }

        public int Weight { get; set; }

        public string Language { get; set; }
    }
}
