/*
 * A list of entries, each pairing a Code string with an IsChecked flag and a CheckedTime that
 * stays null when unset.
 */
using System;
using System.Collections.Generic;

namespace Besst.Core.DataAccess.Models
{
    public class FirmWareIngoreModel
    {
        public List<FirmWareIngoreInfoModel> FirmWareIngores { get; set; }
    }

    public class FirmWareIngoreInfoModel
    {
        public string Code { get; set; }

        public bool IsChecked { get; set; }

        public DateTime? CheckedTime { get; set; }
    }
}
