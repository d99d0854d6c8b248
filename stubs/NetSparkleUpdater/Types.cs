// Stand-in for the NetSparkleUpdater package: the types the updater's callers name.
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;

namespace NetSparkleUpdater
{
    /// <summary>One &lt;item&gt; of the appcast.</summary>
    public class AppCastItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime PublicationDate { get; set; }
        public string Version { get; set; }
        public string DownloadLink { get; set; }
        public string DownloadSignature { get; set; }
        public long UpdateSize { get; set; }
        public bool IsCriticalUpdate { get; set; }
    }

    public class UpdateInfo(UpdateStatus status, List<AppCastItem> updates = null)
    {
        public UpdateStatus Status { get; } = status;
        public List<AppCastItem> Updates { get; } = updates;
    }

    public static class Utilities
    {
        public static string ConvertNumBytesToUserReadableString(long numBytes)
        {
            string[] units = ["B", "KB", "MB", "GB", "TB"];
            double size = numBytes;
            int unit = 0;
            for (; size >= 1024 && unit < units.Length - 1; unit++)
                size /= 1024;
            return $"{size:0.##} {units[unit]}";
        }
    }
}

namespace NetSparkleUpdater.Enums
{
    public enum UpdateStatus { UpdateAvailable, UpdateNotAvailable, UserSkipped, CouldNotDetermine }

    /// <summary>Strict: a file passes only with a signature that verifies against the key.</summary>
    public enum SecurityMode { Strict }
}

namespace NetSparkleUpdater.Events
{
    public class ItemDownloadProgressEventArgs(int progressPercentage, long bytesReceived, long totalBytesToReceive) : EventArgs
    {
        public int ProgressPercentage { get; } = progressPercentage;
        public long BytesReceived { get; } = bytesReceived;
        public long TotalBytesToReceive { get; } = totalBytesToReceive;
    }

    public class UpdateDetectedEventArgs : EventArgs
    {
    }
}

namespace NetSparkleUpdater.Interfaces
{
    public interface ILogger
    {
        void PrintMessage(string message, params object[] arguments);
    }

    public interface ISignatureVerifier
    {
        bool VerifySignatureOfFile(string signature, string path);
    }
}

namespace NetSparkleUpdater.SignatureVerifiers
{
    /// <summary>
    /// Checks a file against the appcast's base64 Ed25519 signature. The key is the base64 publicKey, or
    /// when that is empty the contents of publicKeyFile beside the program.
    /// </summary>
    public class Ed25519Checker : ISignatureVerifier
    {
        private readonly Ed25519PublicKeyParameters _key;
        private readonly bool _readInChunks;
        private readonly int _chunkSize;

        public Ed25519Checker(SecurityMode mode, string publicKey, string publicKeyFile, bool readFileBeingVerifiedInChunks, int chunkSize)
        {
            var keyFile = Path.Combine(AppContext.BaseDirectory, publicKeyFile ?? "");
            var key = string.IsNullOrEmpty(publicKey) && File.Exists(keyFile) ? File.ReadAllText(keyFile).Trim() : publicKey;
            if (!string.IsNullOrEmpty(key))
                _key = new Ed25519PublicKeyParameters(Convert.FromBase64String(key));
            _readInChunks = readFileBeingVerifiedInChunks;
            _chunkSize = chunkSize;
        }

        public bool VerifySignatureOfFile(string signature, string path)
        {
            if (_key == null || string.IsNullOrEmpty(signature))
                return false;
            var signer = new Ed25519Signer();
            signer.Init(false, _key);
            if (_readInChunks)
            {
                using var file = File.OpenRead(path);
                var buffer = new byte[_chunkSize];
                for (int n; (n = file.Read(buffer)) > 0;)
                    signer.BlockUpdate(buffer, 0, n);
            }
            else
            {
                var data = File.ReadAllBytes(path);
                signer.BlockUpdate(data, 0, data.Length);
            }
            return signer.VerifySignature(Convert.FromBase64String(signature));
        }
    }
}
