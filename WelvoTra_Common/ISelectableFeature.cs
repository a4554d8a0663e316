namespace WelvoTra_Common
{
    /// <summary>
    /// Element of PRIVEDEX package solution which allows administrator to select an executable,
    /// that could be installed in a second stage of installation package execution.
    /// </summary>
    public interface ISelectableFeature
    {
        /// <summary>
        /// Localized fields sit alongside raw ones; the UI should prefer the localized value when
        /// it is set.
        /// </summary>
        string Id { get; set; }
        string Name { get; set; }
        string LocalizedName { get; set; }
        string Description { get; set; }
        string LocalizedDescription { get; set; }
        string SourcePath { get; set; }
        string TargetPath { get; set; }
        SelectableFeaturesGroup SelectableFeaturesGroup { get; set; }
    }
}
