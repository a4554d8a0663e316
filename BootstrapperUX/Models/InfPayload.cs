/*
 * Payload subclasses for INF content; only the extension payload adds a member, the InfPath of its
 * INF file.
 */
using BootstrapperUX.Models;

namespace BootstrapperUX.Models
{
    public class InfPayload : Payload
    {
        public InfPayload() : base()
        {
        }
    }

    public class InfComponentPayload : InfPayload
    {
        public InfComponentPayload() : base()
        {
        }
    }

    public class InfExtensionPayload : InfPayload
    {
        public string InfPath { get; set; }

        public InfExtensionPayload() : base()
        {
        }
    }
}
