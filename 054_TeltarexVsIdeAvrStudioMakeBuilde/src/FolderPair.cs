/*
 * Holds a source folder and the folder its object files go to as one value, with equality and
 * hashing on both paths so that pairs can be compared or found in collections.
 */
namespace Teltarex.VsIde.AvrStudio.MakeBuilderService
{
    /// <summary>
    /// Pairs a source folder with the folder its object files are written to.
    /// </summary>
    public class FolderPair
    {
        public string SourceFolderPath
        {
            get;
            set;
        }

        public string ObjFolderPath
        {
            get;
            set;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as FolderPair;
            if (other == null)
            {
                return false;
            }

            // Both paths must match exactly, by case-sensitive ordinal comparison, so swapping the
            // source and object paths gives a different pair.
            return other.ObjFolderPath == ObjFolderPath && other.SourceFolderPath == SourceFolderPath;
        }

        public override int GetHashCode()
        {
            // Both paths must be set before hashing. Because the two hashes are multiplied,
            // swapped pairs get the same hash, and Equals then tells them apart.
            return SourceFolderPath.GetHashCode() * ObjFolderPath.GetHashCode();
        }
    }
}
