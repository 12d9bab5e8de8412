// Stand-in for the CAD host program that loads thinelement. Start: Host.exe DRAWING. It opens the
// drawing, a text file standing in for the host's design file, into the session's one model,
// then reads key-ins from standard input, one a line, and runs each on the forms' thread through
// Session.Keyin, until "exit" or the end of the input.
//
// The drawing: a first line "UorPerMaster N", then one element a line,
// "TYPE | level color weight style | x,y,z x,y,z ...", coordinates in UORs; the point lists of a
// complex element's components are separated by ';'.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace Bentley.MstnPlatformNET
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Open(Session.Instance.GetActiveDgnModel(), File.ReadAllLines(args[0]));
            SynchronizationContext forms = new WindowsFormsSynchronizationContext();
            new Thread(() =>
            {
                string keyin;
                do
                {
                    keyin = (Console.ReadLine() ?? "exit").Trim();
                    forms.Send(state => Run(keyin), null);
                } while (keyin != "exit");
            }) { IsBackground = true }.Start();
            Application.Run();
        }

        /// <summary>A key-in that fails is reported, and the host goes on.</summary>
        private static void Run(string keyin)
        {
            try
            {
                Session.Instance.Keyin(keyin);
            }
            catch (Exception e)
            {
                Console.WriteLine(keyin + ": " + (e.InnerException ?? e).Message);
            }
        }

        /// <summary>Refills the model with the drawing's elements; nothing stays selected.</summary>
        internal static void Open(DgnModel model, IEnumerable<string> drawing)
        {
            model.Elements.Clear();
            SelectionSetManager.EmptyAll();
            foreach (string line in drawing.Where(l => l.Trim() != string.Empty))
            {
                string[] fields = line.Split('|');
                if (fields.Length == 1)
                {
                    model.UorPerMaster = Number(line.Trim().Split(' ').Last());
                    continue;
                }
                int[] properties = fields[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                DPoint3d[][] parts = fields[2].Split(';').Select(part => part.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Point).ToArray()).ToArray();
                string type = fields[0].Trim();
                Element element = new Element(model, type, parts.Select(points => new LineString(points, type == "Line")).ToArray());
                if (type == "Shape") element = new ShapeElement(model, null, parts[0]);
                element.Level = properties[0];
                element.Color = properties[1];
                element.Weight = properties[2];
                element.LineStyleId = properties[3];
                element.AddToModel();
            }
        }

        private static DPoint3d Point(string text)
        {
            double[] coordinates = text.Split(',').Select(Number).ToArray();
            return new DPoint3d(coordinates[0], coordinates[1], coordinates[2]);
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
