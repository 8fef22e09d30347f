/*
 * Installs newer product files listed in remote manifests. Update first deletes any update-cache
 * folder under the application base directory. For each outdated product it then downloads into
 * update-cache every file whose installed copy is missing or has a different SHA-256, and writes
 * the remote manifest there. Last, any staged update-cache/updater content is copied over the
 * application directory.
 */
using FunctionalProgramming;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using static FunctionalProgramming.Prelude;

namespace Updates
{
	public class UpdateService
	{
		private readonly IHttpClientProvider _httpClientProvider;
		private readonly IFileManager _fileManager;
		private readonly IComputeSha256Service _computeSha256Service;
		/// <summary>
		/// Indented output; allowing all Unicode ranges keeps non-ASCII text such as product names
		/// unescaped in the saved manifest.
		/// </summary>
		private readonly JsonSerializerOptions _options = new JsonSerializerOptions
		{
			WriteIndented = true,
			Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
		};

		internal UpdateService(IHttpClientProvider httpClientProvider, IFileManager fileManager, IComputeSha256Service computeSha256Service)
		{
			_httpClientProvider = httpClientProvider;
			_fileManager = fileManager;
			_computeSha256Service = computeSha256Service;
		}

		public Task Update(
			IEnumerable<OutdatedProduct> outdatedProducts,
			Option<Func<string, Task>> log = default)
		{
			// The steps run in this order: clear the old cache, download the products, then
			// self-update.
			return Some(GetBasePath(AppContext.BaseDirectory)(UpdatesPath.UpdateCacheCatalog))
				.If(Directory.Exists, updateCacheDir => Directory.Delete(updateCacheDir, true))
				.Map(updateCacheDir => (getInstallPath: GetUpdateCachePath(updateCacheDir), getAppPath: GetBasePath(AppContext.BaseDirectory)))
				.Tap(tuple => UpdateOutdatedProducts(outdatedProducts, tuple.getInstallPath, tuple.getAppPath, log))
				.Tap(tuple => SelfUpdateAsNeeded(tuple.getAppPath, log));
		}

		private Task UpdateOutdatedProducts(
			IEnumerable<OutdatedProduct> outdatedProducts,
			Func<string, string> getInstallPath,
			Func<string, string> getAppPath,
			Option<Func<string, Task>> log = default)
		{
			// Each file is saved inside the cache, but the skip test hashes the installed copy
			// under the app directory, so only missing or changed files are fetched; the cache
			// subdirectory is created even for skipped files.
			return outdatedProducts.ForEach(product =>
				Some(Unit.Default)
					.Tap(_ => product.RemoteManifest.Files.AsEnumerable().ForEach(file =>
						Some(getInstallPath(NormalizePath(product.LocalPath, file.Path)))
							.Tap(installPath => _fileManager.CreateDirectory(Path.GetDirectoryName(installPath)))
							.Where(_ => !_fileManager.ExistsFile(getAppPath(NormalizePath(product.LocalPath, file.Path))) ||
										_computeSha256Service.Compute(
											getAppPath(NormalizePath(product.LocalPath, file.Path))) != file.Hash)
							.Tap(installPath => _httpClientProvider.CreateClient()
								.Using(http => Some(installPath + ".tmp")
									.Map(async tmpPath =>
									{
										// Joins with exactly one slash: ServerBase "base/" and Url
										// "/files/a.zip" give "base/files/a.zip".
										var url = product.RemoteManifest.ServerBase.TrimEnd('/') + "/" +
												  file.Url.TrimStart('/');
										var bytes = await http.GetByteArrayAsync(url);
										// Writing to a .tmp path first means a download that fails
										// the hash check is deleted and never reaches installPath.
										await _fileManager.WriteAllBytes(tmpPath, bytes);
										if (_computeSha256Service.Compute(tmpPath) != file.Hash)
										{
											_fileManager.DeleteFile(tmpPath);
											throw new InvalidDataException(
												$"Checksum of downloaded file {file.Path} does not match the manifest.");
										}
										return (tmpPath, bytes);
									})
									.Tap(download => _fileManager.MoveFile(download.tmpPath, installPath))
									.Tap(_ => log.Tap(func => func($"📥 {file.Path} downloaded")))))
					).Tap(_ =>
						_fileManager.WriteAllText(getInstallPath(NormalizePath(product.LocalPath, CheckService.ManifestFileName)), JsonSerializer.Serialize(product.RemoteManifest, _options)))
					.Tap(_ => log.Tap(
						func => func($"💾 Manifest {product.ProductName} updated."))))
			);
		}

		/// <summary>
		/// A non-empty update-cache/updater folder is copied into the app directory at paths
		/// relative to update-cache, so update-cache/updater/bin/u.dll lands at updater/bin/u.dll,
		/// overwriting existing files; the staging folder is then deleted.
		/// </summary>
		private static Task SelfUpdateAsNeeded(
			Func<string, string> getFromAppPath,
			Option<Func<string, Task>> log = default)
		{
			return
				Some(getFromAppPath(Path.Combine(UpdatesPath.UpdateCacheCatalog, "updater")))
					.Where(updaterDir =>
						Directory.Exists(updaterDir) && Directory.EnumerateFileSystemEntries(updaterDir).Any())
					.Tap(_ => log
						.Tap(func => func("🔄 Updater update started...")))
					.Tap(updaterDir => Some(getFromAppPath(UpdatesPath.UpdateCacheCatalog))
						.Tap(updateCacheDir => Directory.GetFiles(updaterDir, "*", SearchOption.AllDirectories)
							.ForEach(async file =>
							{
								var rel = Path.GetRelativePath(updateCacheDir, file);
								var destination = getFromAppPath(rel);
								Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
								File.Copy(file, destination, true);
								await log.Tap(func => func(
									$"✅ {rel}"));
							})))
					.Tap(updaterCacheCatalog =>
						Directory.Delete(updaterCacheCatalog, true))
					.Tap(_ => log
						.Tap(func => func("✅ Updater update completed.")))
					.Ignore();
		}

		/// <summary>
		/// Returns a builder that joins baseDirectory with a relative path; GetUpdateCachePath is
		/// the same builder rooted at the cache.
		/// </summary>
		private static Func<string, string> GetBasePath(string baseDirectory) =>
			path => Path.Combine(baseDirectory, path);

		private static Func<string, string> GetUpdateCachePath(string updateCacheDir) =>
			GetBasePath(updateCacheDir);

		/// <summary>
		/// Splits every part on either slash and drops empty pieces, so ("apps\tool", "/bin/a.dll")
		/// becomes apps, tool, bin, a.dll; removing leading slashes stops Path.Combine from
		/// treating a part as rooted and discarding the base.
		/// </summary>
		private static string NormalizePath(params string[] pathParts)
		{
			return Path.Combine(pathParts
				.SelectMany(p => p.Replace("\\", "/")
					.Split('/', StringSplitOptions.RemoveEmptyEntries))
				.ToArray());
		}
	}
}
