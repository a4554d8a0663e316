/*
 * Holds one parsed XML entry's package ID, name and published name.
 */
namespace WelvoTra_Common.InstalledInfs {
    public class InstalledInf {
        public string PackageId { get; set; }
        public string Name { get; set; }
        public string PublishedName { get; set; }
    }
}
