/*
 * Plain data pairing a payload's name with its package's string.
 */
namespace BootstrapperUX.Models
{
    public class Payload
    {
        public string Name { get; set; }
        public string Package { get; set; }

        public Payload()
        {

        }
    }
}
