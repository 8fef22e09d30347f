/*
 * Contract for checking a signature over JSON text with a PEM public key.
 */
namespace Updates;

public interface IVerifySignatureService
{
	bool Verify(string json, byte[] signature, string publicKeyPem);
}
