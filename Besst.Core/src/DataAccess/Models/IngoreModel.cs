/*
 * Holds a list of IngoreInfoModel entries; each has a Code string, an IsChecked flag and a
 * CheckedTime that is null until set.
 */
using System;
using System.Collections.Generic;

namespace Besst.Core.DataAccess.Models
{
    public class IngoreModel
    {
        public List<IngoreInfoModel> Ingores { get; set; }
    }

    public class IngoreInfoModel
    {
        public string Code { get; set; }

        public bool IsChecked { get; set; }

        public DateTime? CheckedTime { get; set; }

    }
}
