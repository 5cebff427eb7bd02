/*
 * Shared contract for the require, accept and deny entries that an AcmeCondition evaluates.
 */
namespace Acme.DataModel.Model.Filter
{
    public interface IFilter
    {
        bool Resolve();
    }
}
