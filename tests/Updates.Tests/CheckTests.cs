/*
 * Builds a temporary scan folder of installed products, each with a local manifest, and serves
 * their server manifests and RSA signatures from a local file server. It then runs Check with the
 * matching public key and asserts which products are yielded and what is logged: only a newer,
 * correctly signed manifest counts, and copies under backup and update-cache are not reported.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Updates.Tests;

public class CheckTests
{
	[Fact]
	public async Task Check_YieldsTheOutdatedProducts_AndSkipsCacheBackupAndBadSignatures()
	{
		using var server = new FileServer();
		using var rsa = RSA.Create(2048);
		var scan = Directory.CreateTempSubdirectory("updates-check-");
		try
		{
			var publicKeyFile = Path.Combine(scan.FullName, "public.pem");
			await File.WriteAllTextAsync(publicKeyFile, rsa.ExportSubjectPublicKeyInfoPem());

			// Each product: the folder it is installed in, its server folder, local and server version.
			void Install(string localPath, string name, string serverDir, string localVersion, string serverVersion,
				bool signatureMatches = true)
			{
				Manifest Make(string version) => new()
				{
					ProductName = name, ProductVersion = version, ServerBase = server.BaseUrl + serverDir, Files = []
				};

				Directory.CreateDirectory(Path.Combine(scan.FullName, localPath));
				File.WriteAllText(Path.Combine(scan.FullName, localPath, "manifest.json"),
					JsonSerializer.Serialize(Make(localVersion)));
				var remote = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(Make(serverVersion)));
				server.Files[$"/{serverDir}/manifest.json"] = remote;
				// Signing the bytes 1, 2, 3 instead of the served manifest makes verification fail
				// for that product.
				server.Files[$"/{serverDir}/manifest.sig"] = rsa.SignData(signatureMatches ? remote : [1, 2, 3],
					HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			}

			// "." installs the root product directly in the scan folder, so its expected LocalPath
			// is ".".
			Install(".", "Root", "root", "1.0", "2.0");
			Install("a", "A", "a", "1.0", "1.1");
			Install("b", "B", "b", "1.0", "1.0");
			Install("c", "C", "c", "1.0", "2.0", signatureMatches: false);
			// These copies share A's server folder and versions, so only their folder names keep
			// them out of the result.
			Install("backup/a", "A", "a", "1.0", "1.1");
			Install("update-cache/a", "A", "a", "1.0", "1.1");

			var log = new List<string>();
			var outdated = new List<OutdatedProduct>();
			await foreach (var product in new Updates().Check(scan.FullName, publicKeyFile, line =>
				           {
					           log.Add(line);
					           return Task.CompletedTask;
				           }))
				outdated.Add(product);

			// Order() sorts the yielded products, so the test does not depend on the order Check
			// yields them in.
			Assert.Equal(["A a 1.1", "Root . 2.0"], outdated
				.Select(p => $"{p.ProductName} {p.LocalPath} {p.RemoteManifest.ProductVersion}").Order());
			Assert.Contains("✅ b/manifest.json is up-to-date (1.0)", log);
			Assert.Contains($"❌ Signature error {server.BaseUrl}c/manifest.json", log);
		}
		finally
		{
			// The recursive delete also runs when an assertion fails, removing the key and
			// manifests.
			scan.Delete(true);
		}
	}
}
