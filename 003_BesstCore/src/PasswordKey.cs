namespace Besst.Core
{
    /// <summary>
    /// Both halves of one key pair are compile-time string constants.
    /// </summary>
    public class PasswordKey
    {
        public const string PublicKey = "YOUR_RSA_PUBLIC_KEY_XML";
        public const string PrivateKey = "YOUR_RSA_PRIVATE_KEY_XML";
    }
}
