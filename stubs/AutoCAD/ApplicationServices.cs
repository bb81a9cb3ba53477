// Stand-in for AutoCAD's application side (Autodesk.AutoCAD.ApplicationServices, its .Core
// namespace, and EditorInput): the documents with the active one, its database and editor.
// The host makes a drawing active with
//   Application.DocumentManager.MdiActiveDocument = new Document(database, "C:\\dwg\\plan.dwg");
// SendStringToExecute only queues the text on the document (PendingStrings); the host drains
// the queue and runs the commands it names. Editor.WriteMessage writes to Console.Out.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        public Document(Database database, string name)
        {
            Database = database ?? throw new ArgumentNullException(nameof(database));
            Name = name;
            Editor = new Editor();
        }
        /// <summary>The drawing's full path.</summary>
        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public TransactionManager TransactionManager => Database.TransactionManager;
        /// <summary>Texts given to SendStringToExecute, oldest first, for the host to run.</summary>
        public Queue<string> PendingStrings { get; } = new Queue<string>();
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (echoCommand) Editor.WriteMessage(command);
            PendingStrings.Enqueue(command);
        }
    }

    public class DocumentCollection
    {
        private Document active;
        public Document MdiActiveDocument
        {
            get => active;
            set { active = value; HostApplicationServices.WorkingDatabase = value?.Database; }
        }
    }

    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static Version Version => Core.Application.Version;
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        /// <summary>The host's version; the host may set it.</summary>
        public static Version Version { get; set; } = new Version(24, 0);
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        internal Editor() { }
        public void WriteMessage(string message) => Console.Out.Write(message);
    }
}
