
/*
 * Holds an immutable result pairing the local and remote manifests of an outdated product. It also
 * holds the local manifest's directory relative to the scan root, which is "." at the root.
 */
namespace Updates;

public readonly struct OutdatedProduct
{
    public OutdatedProduct(string productName, Manifest localManifest, Manifest remoteManifest, string localPath)
    {
        LocalManifest = localManifest;
        RemoteManifest = remoteManifest;
        LocalPath = localPath;
        ProductName = productName;
    }

    public string ProductName { get; }

    public Manifest LocalManifest { get; }

    public Manifest RemoteManifest { get; }

    public string LocalPath { get; }
}
