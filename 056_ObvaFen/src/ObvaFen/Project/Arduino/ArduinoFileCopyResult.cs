/*
 * Holds a created file path and its file type; equality, hashing and ToString use only
 * CreatedPath, so two results with the same path but different types are equal and a set keeps
 * just one.
 */
using System;
namespace ObvaFen.Project.Arduino {
    public class ArduinoFileCopyResult {

        public ArduinoFileCopyResult() {
        }

        public string CreatedPath { get; set; }

        #region ProjectImport.ArduinoFileType
        internal ProjectImport.ArduinoFileType FileType { get; set; }

        #endregion

        public override int GetHashCode() {
            return CreatedPath.GetHashCode();
        }

        public override bool Equals(object obj) {
            return obj is ArduinoFileCopyResult && ((obj as ArduinoFileCopyResult).CreatedPath.Equals(this.CreatedPath));
        }

        public override string ToString()
        {
            return CreatedPath;
        }
    }
}
