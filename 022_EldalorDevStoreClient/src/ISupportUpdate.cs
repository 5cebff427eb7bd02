/*
 * Contract for objects that expose a single parameterless Update operation.
 */
namespace Eldalor.DevStore.Client
{
    public interface ISupportUpdate
    {
        void Update();
    }
}
