/*
 * Checks an RSA PKCS#1 v1.5 signature over the SHA-256 of the JSON text's UTF-8 bytes using a PEM
 * public key, so any byte change in the JSON fails.
 */
using System.Security.Cryptography;
using System.Text;

namespace Updates;

internal sealed class VerifySignatureService : IVerifySignatureService
{
	public bool Verify(string json, byte[] signature, string publicKeyPem)
	{
		using var rsa = RSA.Create();
		rsa.ImportFromPem(publicKeyPem);

		var data = Encoding.UTF8.GetBytes(json);

		return rsa.VerifyData(
			data,
			signature,
			HashAlgorithmName.SHA256,
			RSASignaturePadding.Pkcs1);
	}
}
