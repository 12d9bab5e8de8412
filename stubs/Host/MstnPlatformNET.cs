// Stand-in for the CAD host's Bentley.MstnPlatformNET: the session with its one model and its
// key-ins, the add-in base class and the form base of the add-in's windows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Bentley.DgnPlatformNET;

namespace Bentley.MstnPlatformNET
{
    public sealed class Session
    {
        private static readonly Session instance = new Session();
        private readonly DgnModel model = new DgnModel();
        private readonly DgnFile file = new DgnFile();
        private readonly Dictionary<string, MethodInfo> keyins = new Dictionary<string, MethodInfo>();

        public static Session Instance
        {
            get { return instance; }
        }

        /// <summary>One model for the whole run: opening a drawing refills it.</summary>
        public DgnModel GetActiveDgnModel()
        {
            return model;
        }

        public DgnFile GetActiveDgnFile()
        {
            return file;
        }

        public void Keyin(string keyin)
        {
            string[] words = keyin.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string line = string.Join(" ", words);
            if (words.Length > 2 && words[0] == "mdl" && words[1] == "load")
                Load(words[2], words.Skip(3).ToArray());
            else if (line == "choose all")
            {
                SelectionSetManager.EmptyAll();
                SelectionSetManager.Selection.AddRange(model.Elements);
            }
            else if (words.Length > 1 && words[0] == "update" && words[1] == "view")
                model.Elements.ForEach(element => Console.WriteLine(element.Text()));
            else if (line == "exit")
                Application.Exit();
            else
            {
                // An add-in's key-in: the longest command that the line starts with.
                string command = keyins.Keys.Where(c => line == c || line.StartsWith(c + " ")).OrderByDescending(c => c.Length).FirstOrDefault();
                if (command == null)
                    Console.WriteLine("Unknown key-in: " + keyin);
                else
                    keyins[command].Invoke(null, new object[] { line.Substring(command.Length).Trim() });
            }
        }

        /// <summary>
        /// Loads NAME.dll from the host's folder, registers the key-ins of its embedded key-in
        /// table (Keyin elements with a command and a static handler), creates its [AddIn] class
        /// and runs it.
        /// </summary>
        private void Load(string name, string[] commandLine)
        {
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".dll"));
            foreach (string resource in assembly.GetManifestResourceNames().Where(r => r.EndsWith("commands.xml")))
            {
                foreach (XElement entry in XDocument.Load(assembly.GetManifestResourceStream(resource)).Descendants("Keyin"))
                {
                    string handler = (string)entry.Attribute("handler");
                    int dot = handler.LastIndexOf('.');
                    keyins[(string)entry.Attribute("command")] = assembly.GetType(handler.Substring(0, dot), true).GetMethod(handler.Substring(dot + 1));
                }
            }
            Type type = assembly.GetTypes().First(t => t.IsDefined(typeof(AddInAttribute), false));
            AddIn addIn = (AddIn)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { IntPtr.Zero }, null);
            addIn.Start(commandLine);
        }
    }

    public abstract class AddIn
    {
        protected AddIn(IntPtr mdlDesc)
        {
        }

        protected abstract int Run(string[] commandLine);

        internal int Start(string[] commandLine)
        {
            return Run(commandLine);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        public string MdlTaskID { get; set; }
    }
}

namespace Bentley.MstnPlatformNET.WinForms
{
    /// <summary>The base of an add-in's windows.</summary>
    public class Adapter : Form
    {
        /// <summary>This host's windows are top-level forms already, so there is nothing to attach.</summary>
        public void AttachAsTopLevelForm(AddIn addIn, bool attach)
        {
        }
    }
}
