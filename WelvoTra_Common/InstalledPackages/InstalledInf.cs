/*
 * Records of installed packages by id; the INF variant adds a list of entries, each pairing a name
 * with a published name.
 */
using System.Collections.Generic;

namespace WelvoTra_Common.InstalledPackages
{
    public class InstalledInf
    {
        public string Name { get; set; }

        public string PublishedName { get; set; }
    }

    public class InstalledInfPackage : InstalledPackage
    {
        public List<InstalledInf> InstalledInfs;
    }

    public class InstalledPackage : IInstalledPackage
    {
        public string PackageId { get; set; }
    }
}
