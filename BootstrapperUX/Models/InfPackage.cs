/*
 * Package subclasses that add no members of their own, so component and extension INF packages
 * differ only by their type.
 */
using BootstrapperUX.Models;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperUX.Models
{
    public class InfPackage : Package
    {
        public InfPackage() : base()
        {
        }
    }


    public class InfComponentPackage : InfPackage
    {
        public InfComponentPackage() : base()
        {
        }
    }

    public class InfExtensionPackage : InfPackage
    {
        public InfExtensionPackage() : base()
        {
        }
    }
}
