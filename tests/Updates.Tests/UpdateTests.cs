using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Updates.Tests;

/// <summary>
/// Update works in the test program's base directory and deletes update-cache/ first, so these tests
/// share one class, which runs them one at a time, and each removes what it made there.
/// </summary>
public sealed class UpdateTests : IDisposable
{
	private static readonly string Base = AppContext.BaseDirectory;
	private readonly FileServer _server = new();

	/// <summary>
	/// Serves the files under the product's server folder and lists them, with their hashes, in the
	/// server's manifest; a file given a wrong hash is listed with the hash of other bytes.
	/// </summary>
	private OutdatedProduct Serve(string localPath, Dictionary<string, string> files, string? wrongHash = null)
	{
		var entries = new List<FileEntry>();
		foreach (var (path, content) in files)
		{
			var bytes = Encoding.UTF8.GetBytes(content);
			_server.Files[$"/{localPath}/{path}"] = bytes;
			entries.Add(new FileEntry
			{
				Path = path, Url = path,
				Hash = Convert.ToHexStringLower(SHA256.HashData(path == wrongHash ? [0] : bytes))
			});
		}

		var remote = new Manifest
		{
			ProductName = localPath, ProductVersion = "2.0", ServerBase = _server.BaseUrl + localPath, Files = entries
		};
		return new OutdatedProduct(localPath, new Manifest(), remote, localPath);
	}

	[Fact]
	public async Task Update_StagesOnlyChangedFiles_AndCopiesTheDeliveredUpdater()
	{
		Directory.CreateDirectory(Path.Combine(Base, "product"));
		await File.WriteAllTextAsync(Path.Combine(Base, "product", "same.txt"), "same");
		await File.WriteAllTextAsync(Path.Combine(Base, "product", "changed.txt"), "old");
		var products = new[]
		{
			Serve("product", new() { ["same.txt"] = "same", ["changed.txt"] = "new" }),
			Serve("updater", new() { ["tool.txt"] = "tool 2.0" })
		};
		var log = new List<string>();

		await new Updates().Update(products, line =>
		{
			log.Add(line);
			return Task.CompletedTask;
		});

		var staged = Path.Combine(Base, "update-cache", "product");
		Assert.Equal("new", await File.ReadAllTextAsync(Path.Combine(staged, "changed.txt")));
		Assert.False(File.Exists(Path.Combine(staged, "same.txt")));
		var manifest = JsonSerializer.Deserialize<Manifest>(await File.ReadAllTextAsync(Path.Combine(staged, "manifest.json")));
		Assert.Equal("2.0", manifest!.ProductVersion);
		Assert.Equal("tool 2.0", await File.ReadAllTextAsync(Path.Combine(Base, "updater", "tool.txt")));
		Assert.False(Directory.Exists(Path.Combine(Base, "update-cache", "updater")));
		Assert.Contains("📥 changed.txt downloaded", log);
	}

	[Fact]
	public async Task Update_ThrowsOnAHashMismatch_AndLeavesNoFileBehind()
	{
		// The good file comes first, so its download passes the logging step while no log is given.
		var products = new[] { Serve("product", new() { ["good.txt"] = "good", ["bad.txt"] = "bad" }, wrongHash: "bad.txt") };

		await Assert.ThrowsAsync<InvalidDataException>(() => new Updates().Update(products));

		var staged = Path.Combine(Base, "update-cache", "product", "bad.txt");
		Assert.False(File.Exists(staged));
		Assert.False(File.Exists(staged + ".tmp"));
	}

	public void Dispose()
	{
		_server.Dispose();
		foreach (var dir in new[] { "update-cache", "product", "updater" })
			if (Directory.Exists(Path.Combine(Base, dir)))
				Directory.Delete(Path.Combine(Base, dir), true);
	}
}
