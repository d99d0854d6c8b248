/*
 * DiagnosisModel holds a list of DiagnosisInfoModel batches. Each batch carries a Guid, a creation
 * time, an IsSyncBesst flag and the DiagnosisData records it groups.
 */
using System;
using System.Collections.Generic;

namespace Besst.Core.DataAccess.Models
{
    public class DiagnosisModel
    {
        public List<DiagnosisInfoModel> Diagnoses { get; set; }

    }
    public class DiagnosisInfoModel
    {

        public Guid Guid { get; set; }
        ///<summary>
        /// 创建时间
        ///</summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// The flag sits on the batch, so all of its DiagnosisData records share one sync value.
        /// </summary>
        public bool IsSyncBesst { get; set; }
        public List<DiagnosisData> DiagnosisData { get; set; }
    }
}
