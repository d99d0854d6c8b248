/*
 * Result shapes for sync calls. SyncBeestResult holds the outer Success, Code and Message, and
 * each subclass adds a typed Data payload. The payloads derive from SyncResult, so they carry
 * their own Result and Message inside Data, separate from the outer ones.
 */
using System.Collections.Generic;

namespace Besst.Core.Services.Abstractions.Models.FirmWare
{
    public class SyncBeestResult
    {
        public bool Success { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
    }

    public class SyncAddProAuthsResult : SyncBeestResult
    {
        public SyncResult Data { get; set; }
    }

    public class SyncVerifyProAuthsResult : SyncBeestResult
    {
        public VerifyProAuthSyncResult Data { get; set; }
    }

    public class SyncAddFirmwareApplysResult : SyncBeestResult
    {
        public VerifyFirmwareApplyResult Data { get; set; }
    }

    public class SyncResult
    {
        public bool Result { get; set; }
        public string Message { get; set; }
    }

    public class VerifyProAuthSyncResult : SyncResult
    {
        public List<VerifyProAuthOutput> VerifyProAuthOutputs { get; set; }
    }

    public class VerifyFirmwareApplyResult:SyncResult
    {
        public bool IsUpdate { get; set; }
    }
}
