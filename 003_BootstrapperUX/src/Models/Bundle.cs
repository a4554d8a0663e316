using System.Collections.Generic;
using System.Windows.Controls;

namespace BootstrapperUX.Models
{
    /// <summary>
    /// Bundle-level data. The constructor leaves Packages null, unlike Package, which creates its
    /// Payloads list.
    /// </summary>
    public class Bundle
    {
        public string DisplayName { get; set; }
        public bool PerMachine { get; set; }
        public Dictionary<string, Package> Packages { get; set; }

        public Bundle()
        {

        }
    }
}
