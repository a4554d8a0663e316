/*
 * Plain data for an installation mode: its id, display name, default flag, and its features keyed
 * by feature id, each with an architecture and an optional flag.
 */
using System.Collections.Generic;

namespace WelvoTra_Common
{
    public class InstallationMode
    {
        public string Id;
        public string Name;
        public Dictionary<string, InstallationModeFeature> Features;
        public bool Default;
    }

    public class InstallationModeFeature
    {
        public string Id;
        public string Architecture;
        public bool Optional;
    }
}
