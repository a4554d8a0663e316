/*
 * Data holder for one package's identity, display text, version, planned action and payloads.
 * Payloads starts as an empty list, so callers can add to it without a null check; the other
 * properties keep their defaults until they are set.
 */
using System;
using System.Collections.Generic;
using BootstrapperUX.Models;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperUX.Models
{
    public class Package
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool DisplayInternalUI { get; set; }
        public string ProductCode { get; set; }
        public string Version { get; set; }
        public string LogPathVariable { get; set; }
        public LaunchAction PlanAction { get; set; }
        public List<Payload> Payloads { get; set; }

        public Package()
        {
            Payloads = new List<Payload>();
        }
    }
}
