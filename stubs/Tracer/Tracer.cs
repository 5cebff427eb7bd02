// Stand-in for the tracing library of the store client (outside code, not served by any registry):
// one trace source for each class, named after it, over System.Diagnostics.TraceSource. Its callers
// import no namespace for it, so it is in the global namespace.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

public interface ITraceSource
{
    void TraceError(Exception exception);
    void TraceError(Exception exception, string format, params object[] args);
    void TraceError(string format, params object[] args);
    void TraceWarning(string format, params object[] args);
    void TraceInformation(string format, params object[] args);
    void TraceVerbose(string format, params object[] args);

    /// <summary>Starts a logical operation that ends when the result is disposed.</summary>
    IDisposable StartActivity(string format, params object[] args);
}

public static class Tracer
{
    internal static readonly Dictionary<string, TraceSource> Sources = new Dictionary<string, TraceSource>();
    internal static SourceLevels DefaultLevel = SourceLevels.Warning;

    public static ITraceSource GetSourceFor<T>()
    {
        return GetSourceFor(typeof(T));
    }

    public static ITraceSource GetSourceFor(Type type)
    {
        lock (Sources)
        {
            TraceSource source;
            if (!Sources.TryGetValue(type.FullName, out source))
            {
                source = new TraceSource(type.FullName, DefaultLevel);
                Sources.Add(type.FullName, source);
            }
            return new TypeTraceSource(source);
        }
    }

    private class TypeTraceSource : ITraceSource
    {
        private readonly TraceSource source;

        public TypeTraceSource(TraceSource source)
        {
            this.source = source;
        }

        public void TraceError(Exception exception)
        {
            source.TraceEvent(TraceEventType.Error, 0, exception.ToString());
        }

        public void TraceError(Exception exception, string format, params object[] args)
        {
            source.TraceEvent(TraceEventType.Error, 0, Format(format, args) + Environment.NewLine + exception);
        }

        public void TraceError(string format, params object[] args)
        {
            source.TraceEvent(TraceEventType.Error, 0, Format(format, args));
        }

        public void TraceWarning(string format, params object[] args)
        {
            source.TraceEvent(TraceEventType.Warning, 0, Format(format, args));
        }

        public void TraceInformation(string format, params object[] args)
        {
            source.TraceEvent(TraceEventType.Information, 0, Format(format, args));
        }

        public void TraceVerbose(string format, params object[] args)
        {
            source.TraceEvent(TraceEventType.Verbose, 0, Format(format, args));
        }

        public IDisposable StartActivity(string format, params object[] args)
        {
            var name = Format(format, args);
            Trace.CorrelationManager.StartLogicalOperation(name);
            source.TraceEvent(TraceEventType.Start, 0, name);
            return new Activity(source, name);
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }

    private class Activity : IDisposable
    {
        private TraceSource source;
        private readonly string name;

        public Activity(TraceSource source, string name)
        {
            this.source = source;
            this.name = name;
        }

        public void Dispose()
        {
            if (source == null)
                return;
            source.TraceEvent(TraceEventType.Stop, 0, name);
            Trace.CorrelationManager.StopLogicalOperation();
            source = null;
        }
    }
}

namespace System.Diagnostics.Sdk
{
    public static class TracerExtensibility
    {
        /// <summary>
        /// Sets the level of the sources named <paramref name="sourceName"/> or below it
        /// (name prefix up to a dot); "*" sets every source, those made later too.
        /// </summary>
        public static void SetTracingLevel(string sourceName, SourceLevels level)
        {
            lock (Tracer.Sources)
            {
                if (sourceName == "*")
                    Tracer.DefaultLevel = level;

                foreach (var source in Tracer.Sources.Values)
                {
                    if (sourceName == "*" || source.Name == sourceName || source.Name.StartsWith(sourceName + ".", StringComparison.Ordinal))
                        source.Switch.Level = level;
                }
            }
        }
    }
}
