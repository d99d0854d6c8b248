/*
 * Event data carrying only the REQUEST_RESULT of a reset request.
 */
using System;
using ElneLia.Common;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class ResetBeestEventArgs : EventArgs
    {
        public REQUEST_RESULT RequestResult { get; set; }
    }
}
