// The studio information service: product name, version and user data folders.
using System;

namespace ObvaFen.Services
{
    public interface SStudioInfoService
    {
    }

    public interface IStudioInfoService
    {
        string DisplayName { get; }
        string ProductName { get; }
        Version ProductVersion { get; }
        string UserAppDataPath { get; }
        string IronPythonLibPath { get; }
    }

    public interface IExperimentalMode
    {
    }
}
