/*
 * Plain holder pairing a document name with its project's unique and file names.
 */
namespace Acme.DataModel
{
    public class AcmeDocumentModel
    {
        public string ProjectUniqueName { get; set; }

        public string ProjectFileName { get; set; }

        public string DocumentName { get; set; }
    }
}
