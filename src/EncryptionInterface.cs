/*
 * Declares one call that encrypts text from a passphrase, salt, hash algorithm, iteration count,
 * IV and key size.
 */
namespace App1
{
    public interface EncryptionInterface
    {
        string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize);
    }
}
