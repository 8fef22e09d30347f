// A caller of the library: checks the products below a folder, then updates the outdated ones.
// Usage: dotnet run --project example -- <scanDirectory> <publicKey.pem>
if (args.Length != 2)
{
	Console.Error.WriteLine("usage: dotnet run --project example -- <scanDirectory> <publicKey.pem>");
	return 1;
}

var updates = new Updates.Updates();
Func<string, Task> log = line =>
{
	Console.WriteLine(line);
	return Task.CompletedTask;
};

var outdatedProducts = new List<Updates.OutdatedProduct>();
await foreach (var product in updates.Check(args[0], args[1], log))
{
	Console.WriteLine($"Outdated: {product.ProductName} in {product.LocalPath}");
	outdatedProducts.Add(product);
}

await updates.Update(outdatedProducts, log);
return 0;
