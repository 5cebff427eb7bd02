/*
 * Device attributes that DeviceFilter reads by exact property name through reflection. Renaming a
 * member therefore changes which filter keys can match, and every member must stay a string for
 * its cast.
 */
namespace Acme.DataModel.Model
{
    public interface IDeviceDetails
    {
        string Dname { get; set; }
        string Dfamily { get; set; }
        string DsubFamily { get; set; }
        string Dvariant { get; set; }
        string Dcore { get; set; }
        string Dvendor { get; set; }
        string Dfpu { get; set; }
        string Dmpu { get; set; }
        string Dendian { get; set; }
        string Pname { get; set; }
    }
}
