// Stand-in for NetSparkleUpdater: the signature verifier the updater is built with; it checks nothing.
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater.SignatureVerifiers
{
    /// <summary>
    /// Takes the security mode. The stand-in verifies no signature, of the appcast or of a download.
    /// </summary>
    public class Ed25519Checker : ISignatureVerifier
    {
        public Ed25519Checker(SecurityMode mode)
        {
        }
    }
}
