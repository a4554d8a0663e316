/*
 * A feature group's id, localization ids for name and description, and their resolved text; each
 * grouped feature refers to it.
 */
namespace WelvoTra_Common
{
    public class SelectableFeaturesGroup
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string LocalizedName { get; set; }

        public string Description { get; set; }

        public string LocalizedDescription { get; set; }
    }
}
