// Stand-in for AutoCAD's runtime API (Autodesk.AutoCAD.Runtime): its exception type, the
// CommandMethod attribute that names a command, and the interface a loaded plug-in implements.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public enum ErrorStatus
    {
        NullObjectId,
        NotInDatabase,
        AlreadyInDb,
        KeyNotFound,
        DuplicateKey,
        DuplicateRecordName,
        InvalidInput,
        InvalidIndex,
        InvalidExtents,
        NotApplicable,
        NoDatabase,
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : this(errorStatus, null) { }
        public Exception(ErrorStatus errorStatus, string message)
            : base(message == null ? errorStatus.ToString() : errorStatus + ": " + message)
        {
        }
    }

    /// <summary>Marks a method as the command GlobalName; the host runs it by that name.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    /// <summary>A plug-in: the host calls Initialize when it loads the assembly, Terminate on exit.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
