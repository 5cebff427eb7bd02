/*
 * Declares three parameterless boolean checks that a document implementation must answer.
 */
namespace Acme.DataModel.Model
{
    public interface IAcmeDocument
    {
        bool IsMiscItem();
        bool IsCmsisFileExtension();
        bool IsValidCmsisFile();
    }
}
