using ObvaFen.Services;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.TraceService
{
    /// <summary>
    /// Class to represent a trace source.
    /// </summary>
    public class TraceSource : ITraceSource
    {
        private readonly TraceSourceType type;
        private readonly string id;
        /// <summary>
        /// This points back to the session that created the source. The id, type and owner never
        /// change after construction.
        /// </summary>
        private readonly ITraceSession owner;

        /// <summary>
        /// Constructor for TraceSource
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="owner"></param>
        public TraceSource(string id, TraceSourceType type, ITraceSession owner)
        {
            // The id is stored without checks. TraceSession only constructs sources with a
            // non-empty id.
            this.id = id;
            this.type = type;
            this.owner = owner;
        }

        /// <summary>
        /// Property to get the session of this trace source.
        /// </summary>
        public ITraceSession Session
        {
            get
            {
                return this.owner;
            }
        }

        /// <summary>
        /// Property to get the type of this trace source.
        /// </summary>
        public TraceSourceType TraceSourceType
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Property to get the id of this trace source.
        /// </summary>
        public string Id
        {
            get
            {
                return this.id;
            }
        }

        /// <summary>
        /// Return a string representation for a trace source.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The text is the id, which is the same key TraceSession uses to store and remove this
            // source.
            return id;
        }
    }
}
