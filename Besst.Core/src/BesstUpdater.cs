/*
 * Wraps SparkleUpdater, passing an empty appcast string, the given signature verifier, and null.
 */
using NetSparkleUpdater;

namespace Besst.Core
{
    public class BesstUpdater : SparkleUpdater
    {
        public BesstUpdater(NetSparkleUpdater.Interfaces.ISignatureVerifier signatureVerifier) : base("", signatureVerifier, null)
        {
        }
    }
}
