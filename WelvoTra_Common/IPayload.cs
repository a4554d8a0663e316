/*
 * Holds a payload's Name and its Package, both as settable strings.
 */
namespace WelvoTra_Common
{
    public interface IPayload
    {
        string Name { get; set; }

        string Package { get; set; }
    }
}
