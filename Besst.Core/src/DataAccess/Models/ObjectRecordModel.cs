/*
 * A list of entries, each giving an ObjectRecordLog from the Users models namespace a Guid and an
 * IsSync flag.
 */
using Besst.Core.Services.Abstractions.Models.Users;
using System;
using System.Collections.Generic;

namespace Besst.Core.DataAccess.Models
{
    public class ObjectRecordModel
    {
        public List<ObjectRecordInfoModel> ObjectRecordInfos { get; set; }

    }
    public class ObjectRecordInfoModel
    {
        public Guid Guid { get; set; }
        public bool IsSync { get; set; }

        public ObjectRecordLog ObjectRecordLog { get; set; }
    }
}
