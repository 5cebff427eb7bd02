/*
 * Lists the attributes a component file may carry, with None as the default value.
 */
namespace Acme.DataModel.Model
{
    public enum AcmeFileAttributeEnum
    {
        None,
        Config,
        Template,
        Interface
    }
}
