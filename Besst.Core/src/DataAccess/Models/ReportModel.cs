using System;
using System.Collections.Generic;

namespace Besst.Core.DataAccess.Models
{
    /// <summary>
    /// Holds every report record; Reports is not initialised here and stays null until assigned.
    /// </summary>
    public class ReportModel
    {
        /// <summary>
        /// 所有报表
        /// </summary>
        public List<ReportInfoModel> Reports { get; set; }
    }

    /// <summary>
    /// One report entry. UserId is nullable, so a report can exist with no owning user. IsSync and
    /// IsSyncBesst are separate flags, so one can be set while the other is not.
    /// </summary>
    public class ReportInfoModel
    {
        /// <summary>
        /// 报表guid
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// 报表编号
        /// </summary>
        public string CTLSN { get; set; }

        /// <summary>
        /// 报表创建日期
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public long? UserId { get; set; }

        /// <summary>
        /// 车架号
        /// </summary>
        public string Vehicle_Id { get; set; }

        /// <summary>
        /// 报表数据
        /// </summary>
        public string Report_Data { get; set; }

        /// <summary>
        /// 备注（缺陷数量）
        /// </summary>
        public string Defect { get; set; }

        /// <summary>
        /// 归属者
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 本地文件路径
        /// </summary>
        public string File { get; set; }

        /// <summary>
        /// 是否同步完成
        /// </summary>
        public bool IsSync { get; set; }

        /// <summary>
        /// 是否同步完成besst
        /// </summary>
        public bool IsSyncBesst { get; set; }

        /// <summary>
        /// 需要上传的报表Guid集合（老的文件保存格式不能上传）
        /// </summary>
        public List<DiagnosisData> DiagnosisDatas { get; set; }
    }
}
