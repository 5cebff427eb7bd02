namespace Teltarex.AvrStudioInfoService
{
    /// <summary>
    /// Ids of the product strings in the application's localization package.
    /// </summary>
    internal enum ProductResourceIds : uint
    {
        COMPANYNAME = 100,
        PRODUCTNAME,
        DISPLAYNAME,
        ISOLATEDSHELLVERSION
    }
}
