/*
 * Minimal record of an installed package, identified by its PackageId string.
 */
namespace WelvoTra_Common.InstalledPackages
{
    public interface IInstalledPackage
    {
        string PackageId { get; set; }
    }
}
