// Stand-in for the CAD host program that loads thinelement. Start: Host.exe DRAWING. It opens the
// drawing, a text file standing in for the host's design file, into the session's one model,
// then reads key-ins from standard input, one a line, and runs each on the forms' thread through
// Session.Keyin, until "exit" or the end of the input.
//
// The drawing: a first line "UorPerMaster N", then one element a line,
// "TYPE | level color weight style | x,y,z x,y,z ...", coordinates in UORs; the point lists of a
// complex element's components are separated by ';'. An Arc or an Ellipse is
// "center vector0 vector90 start,sweep", a Bspline Curve its poles.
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
                    model.UorPerMaster = Numbers(line.Trim().Split(' ').Last())[0];
                    continue;
                }
                int[] properties = fields[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                double[][][] parts = fields[2].Split(';').Select(part => part.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Numbers).ToArray()).ToArray();
                string type = fields[0].Trim();
                Element element;
                switch (type)
                {
                    case "Arc":
                    case "Ellipse":
                        double[][] arc = parts[0];
                        element = new Element(model, type, new Arc(Point(arc[0]), new DVector3d(new DPoint3d(), Point(arc[1])), new DVector3d(new DPoint3d(), Point(arc[2])), arc[3][0], arc[3][1]));
                        break;
                    case "Bspline Curve":
                        element = new Element(model, type, new Bspline(parts[0].Select(Point).ToArray()));
                        break;
                    case "Shape":
                        element = new ShapeElement(model, null, parts[0].Select(Point).ToArray());
                        break;
                    default:
                        element = new Element(model, type, parts.Select(points => new LineString(points.Select(Point), type == "Line")).ToArray());
                        break;
                }
                element.Level = properties[0];
                element.Color = properties[1];
                element.Weight = properties[2];
                element.LineStyleId = properties[3];
                element.AddToModel();
            }
        }

        private static DPoint3d Point(double[] coordinates)
        {
            return new DPoint3d(coordinates[0], coordinates[1], coordinates[2]);
        }

        /// <summary>The numbers of a word such as x,y,z.</summary>
        private static double[] Numbers(string word)
        {
            return word.Split(',').Select(number => double.Parse(number, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
