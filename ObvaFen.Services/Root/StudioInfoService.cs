// The studio information service: product name, version and user data folders.
using System;
using System.Runtime.InteropServices;

namespace ObvaFen.Services
{
    [Guid("cca003f7-b2ee-489c-85e9-ce386e4902cd")]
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
