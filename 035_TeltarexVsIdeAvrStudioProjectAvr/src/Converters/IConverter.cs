namespace Teltarex.VsIde.AvrStudio.Project.AvrStudio4ProjectImporter.Converters
{
    /// <summary>
    /// Converter interface
    /// </summary>
    /// <typeparam name="T">Return type of the conversion method</typeparam>
    public interface IConverter<out T>
    {
        /// <summary>
        /// Provides the conversion method
        /// </summary>
        /// <returns>Result of the conversion</returns>
        T Convert();
    }
}
