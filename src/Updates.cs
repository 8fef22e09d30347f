/*
 * Public entry point that builds the services. One HTTP client provider and one file manager are
 * shared by checking and updating. Check returns a lazy stream, so nothing is scanned until it is
 * enumerated. Its results can be passed to Update.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Updates;

public class Updates : IUpdates
{
    private readonly CheckService _checkService;
    private readonly UpdateService _updateService;

    public Updates()
    {
        var httpClientProvider = new HttpClientProvider();
        var fileManager = new FileManager();
        var verifySignature = new VerifySignatureService();

        _checkService = new CheckService(httpClientProvider, fileManager, verifySignature);
        _updateService = new UpdateService(httpClientProvider, fileManager, new ComputeSha256Service());
    }

    public IAsyncEnumerable<OutdatedProduct> Check(string scanningDirectory, string publicKeyFileName,
        Func<string, Task>? log = null) =>
        _checkService.GetOutdatedProducts(scanningDirectory, publicKeyFileName, log);

    public Task Update(IEnumerable<OutdatedProduct> outdatedProducts, Func<string, Task>? log = null) =>
        _updateService.Update(outdatedProducts, log);
}
