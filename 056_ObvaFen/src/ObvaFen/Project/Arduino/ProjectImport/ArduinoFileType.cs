namespace ObvaFen.Project.Arduino.ProjectImport
{
    /// <summary>
    /// Kinds of files copied from an Arduino installation into the generated projects.
    /// </summary>
    public enum ArduinoFileType
    {
        None,
        Header,
        SourceFile,
        Sketch,
        LinkerScript,
        PreprocessingAssembly
    }

    /// <summary>
    /// Value of a generated project's ArduinoProjectType property.
    /// </summary>
    public enum ArduinoProjectType
    {
        Unknown,
        Core,
        Sketch
    }
}
