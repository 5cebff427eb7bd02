/*
 * Lists the categories a component file may belong to, with None as the default value.
 */
namespace Acme.DataModel.Model
{
    public enum AcmeFileCategoryEnum
    {
        None,
        Doc,
        Header,
        Include,
        Library,
        Object,
        Source,
        Image,
        Other
    }
}
