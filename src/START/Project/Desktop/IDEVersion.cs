namespace START.Project.Desktop
{
    /// <summary>
    /// The Visual Studio versions whose automation object can be created
    /// </summary>
    public enum IDEVersion
    {
        VS2005,
        VS2008,
        VS2010
    }
}
