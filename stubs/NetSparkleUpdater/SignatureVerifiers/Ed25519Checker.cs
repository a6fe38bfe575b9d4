// Stand-in for NetSparkleUpdater: the signature verifier the updater is built with; it records its mode and checks nothing.
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater.SignatureVerifiers
{
    /// <summary>
    /// Takes the security mode and the feed's public key. The stand-in verifies no signature, of the
    /// appcast or of a download, whatever the mode.
    /// </summary>
    public class Ed25519Checker : ISignatureVerifier
    {
        public Ed25519Checker(SecurityMode mode, string publicKey = null)
        {
            SecurityMode = mode;
        }

        public SecurityMode SecurityMode { get; }
    }
}
