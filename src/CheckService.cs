/*
 * Finds installed products whose version differs from the version on their update server. The
 * directory tree is scanned for manifest files, and each local manifest names its server base. The
 * remote manifest and its detached signature are downloaded from that base and checked against one
 * public key. A version difference is then reported. Results are produced lazily as an async
 * stream, one manifest at a time. The public key is read once, when enumeration starts, and is
 * shared by every manifest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using FunctionalProgramming;
using System.IO;
using System.Threading.Tasks;
using static FunctionalProgramming.Prelude;

namespace Updates;

internal class CheckService
{
    /// <summary>
    /// File name searched for on disk and also requested from each server, relative to its base
    /// address.
    /// </summary>
    internal const string ManifestFileName = "manifest.json";

    private readonly IFileManager _fileManager;
    private readonly IHttpClientProvider _httpClientProvider;
    private readonly IVerifySignatureService _verifySignature;

    internal CheckService(IHttpClientProvider httpClientProvider, IFileManager fileManager,
        IVerifySignatureService verifySignature)
    {
        _httpClientProvider = httpClientProvider;
        _fileManager = fileManager;
        _verifySignature = verifySignature;
    }

    public async IAsyncEnumerable<OutdatedProduct> GetOutdatedProducts(string directory, string publicKeyFileName,
        Option<Func<string, Task>> logOpt = default)
    {
        var publicKey = await _fileManager.ReadAllText(publicKeyFileName);

        // Manifests under the update cache or backup catalogs are skipped, matched
        // case-insensitively anywhere in the directory path. A path with no directory part is
        // skipped too.
        foreach (var fileName in
                 _fileManager.ScanDirectory(directory, ManifestFileName, SearchOption.AllDirectories)
                     .Where(s => Path.GetDirectoryName(s).AsOption().Match(subPath =>
                         subPath.Contains(UpdatesPath.UpdateCacheCatalog, StringComparison.OrdinalIgnoreCase) == false &&
                         subPath.Contains(UpdatesPath.BackupCatalog, StringComparison.OrdinalIgnoreCase) == false, () => false)))
        {
            var json = await _fileManager.ReadAllText(fileName);

            // The server base is normalised to exactly one trailing slash, so "srv//" and "srv"
            // both become "srv/" before the file names are appended.
            var outdatedProduct = await JsonSerializer.Deserialize<Manifest>(json).AsOption()
                    .Map(localManifest =>
                        (localManifest, new Uri(localManifest.ServerBase.TrimEnd('/') + "/")))
                    .Bind(tuple =>
                        tuple.Apply((localManifest, baseUri) =>
                            UsingExtensions.Using(_httpClientProvider.CreateClient(), http =>
                                Curry<string, byte[], Task<Option<(Manifest, Manifest)>>>(
                                        async (remoteJson, remoteSig) =>
                                        {
                                            // The signature covers the raw downloaded text, so
                                            // verification runs before parsing. A verified body
                                            // that deserializes to null throws rather than being
                                            // treated as up to date.
                                            if (_verifySignature.Verify(remoteJson, remoteSig, publicKey))
                                                return JsonSerializer.Deserialize<Manifest>(remoteJson).AsOption()
                                                    .IfNone(() => throw new InvalidOperationException())
                                                    .Map(remoteManifest => (localManifest, remoteManifest));

                                            // A failed signature is logged, and that manifest
                                            // yields nothing.
                                            await logOpt.Tap(func => func($"❌ Signature error {baseUri}{ManifestFileName}"));
                                            return None;
                                        })
                                    .AsTask()
                                    .Apply(http.GetStringAsync($"{baseUri}{ManifestFileName}"))
                                    .Apply(http.GetByteArrayAsync($"{baseUri}manifest.sig"))
                                    .Unwrap())))
                    .Bind(async tuple =>
                        await tuple.Apply(async (local, remote) => await Some(Path.GetRelativePath(directory, fileName))
                            .Bind(async relativeFileName =>
                            {
                                // This is a plain string inequality, not an ordering. "1.2"
                                // against "1.10", or a remote version older than the local one,
                                // still counts as outdated.
                                if (local.ProductVersion != remote.ProductVersion)
                                {
                                    await logOpt.Tap(func =>
                                        func(
                                            $"🔄 Product {local.ProductName} is outdated: {local.ProductVersion} → {remote.ProductVersion}"));
                                    return Some(new OutdatedProduct(local.ProductName, local, remote,
                                        GetDirectoryName(relativeFileName)));
                                }

                                await logOpt.Tap(func =>
                                    func($"✅ {relativeFileName} is up-to-date ({remote.ProductVersion})"));
                                return None;
                            })));

            if (outdatedProduct != None)
                yield return outdatedProduct.Unwrap();
        }
    }

    /// <summary>
    /// A manifest at the scan root has the relative path "manifest.json", whose directory is empty,
    /// so "." is returned in its place.
    /// </summary>
    private static string GetDirectoryName(string path) => Path.GetDirectoryName(path) is { Length: > 0 } name ? name : ".";
}
