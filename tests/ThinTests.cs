/*
 * Runs thinning end to end through the add-in's window. The constructor loads the add-in and only
 * then sends Console.Out to a StringWriter, so the view holds what is printed afterwards. Dispose
 * puts the console back and closes the window. Each test opens a drawing, thins, and compares the
 * printed lines with the drawing's element text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Bentley.DgnPlatformNET;
using Bentley.MstnPlatformNET;
using thinelement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The add-in's main job through its window: a drawing opened into the session's model, the
    /// add-in loaded, every element chosen, a tolerance typed and Thin clicked; the result read
    /// from the view that the add-in prints.
    /// </summary>
    public class ThinTests : IDisposable
    {
        /// <summary>
        /// Its middle point 1000,5 lies 5 UORs off the chord from 0,0 to 2000,0, so a 10 UOR
        /// tolerance drops it and a tolerance of 0 keeps it.
        /// </summary>
        private const string LineString = "Line String | 1 3 0 0 | 0,0,0 1000,5,0 2000,0,0 3000,400,0";
        /// <summary>
        /// A quarter circle of radius 1000 about 0,6000, from 0 through 90 degrees, on level 5 with
        /// style 3; ArcPoints gives its expected strokes.
        /// </summary>
        private const string QuarterArc = "Arc | 5 7 0 3 | 0,6000,0 1000,0,0 0,1000,0 0,90";
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter view = new StringWriter();
        private readonly Form window;

        public ThinTests()
        {
            Session.Instance.Keyin("mdl load thinelement");
            window = Assert.Single(AddInTests.Windows());
            Console.SetOut(view);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            window.Close();
        }

        private static void Open(params string[] drawing)
        {
            // At 1000 UORs per master unit a tolerance of 0,01 is 10 UORs; opening clears the
            // model and the selection, then choose all selects every element.
            Program.Open(Session.Instance.GetActiveDgnModel(), new[] { "UorPerMaster 1000" }.Concat(drawing));
            Session.Instance.Keyin("choose all");
        }

        private string[] Thin(string tolerance)
        {
            window.Controls["Tolerance"].Text = tolerance;
            ((Button)window.Controls["Thin"]).PerformClick();
            return ViewLines();
        }

        /// <summary>The lines that the view has printed.</summary>
        private string[] ViewLines()
        {
            // The writer is never cleared, so these are all the lines printed since the
            // constructor.
            return view.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static void AssertElement(string typeAndProperties, IEnumerable<double> coordinates, string line)
        {
            // The last bar separates type and properties from the coordinates, which are compared
            // rounded to 6 decimals because stroked points come out of floating arithmetic.
            int bar = line.LastIndexOf('|');
            Assert.Equal(typeAndProperties, line.Substring(0, bar).Trim());
            IEnumerable<double> actual = line.Substring(bar + 1).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => double.Parse(n, CultureInfo.InvariantCulture));
            Assert.Equal(coordinates.Select(c => Math.Round(c, 6)), actual.Select(c => Math.Round(c, 6)));
        }

        private static IEnumerable<double> ArcPoints(int steps)
        {
            // Points at equal steps of 90/steps degrees on QuarterArc: 6 steps are 15 degrees
            // each, giving 7 points and 21 numbers.
            return Enumerable.Range(0, steps + 1).SelectMany(i => new[] { 1000 * Math.Cos(i * Math.PI / 2 / steps), 6000 + 1000 * Math.Sin(i * Math.PI / 2 / steps), 0 });
        }

        [Fact]
        public void ThinReplacesEachTypeKeepingItsProperties()
        {
            Open(LineString,
                "Shape | 2 4 1 2 | 0,0,0 1000,0,0 2000,3,0 2000,1000,0 0,1000,0",
                "Complex Chain | 3 5 2 0 | 0,2000,0 1000,2004,0 ; 1000,2004,0 2000,2000,0 3000,2500,0",
                "Complex Shape | 4 6 3 1 | 0,4000,0 1000,4002,0 2000,4000,0 ; 2000,4000,0 2000,5000,0 ; 2000,5000,0 0,4000,0",
                QuarterArc,
                "Ellipse | 6 8 1 0 | 0,8000,0 2000,0,0 0,1000,0 0,360",
                "Bspline Curve | 7 9 2 0 | 0,9000,0 1000,10000,0 2000,9000,0",
                "Line | 8 10 0 0 | 0,11000,0 1000,11000,0");
            // 0,01 master units are 10 UORs: points 5 or fewer from their chord are dropped.
            string[] lines = Thin("0,01");
            // Elements that thinning leaves alone keep their places ahead of the new ones, which
            // follow in the model's order; a complex chain comes back as a line string and a
            // complex shape as a shape.
            Assert.Equal(new[]
            {
                "Ellipse | 6 8 1 0 | 0,8000,0 2000,0,0 0,1000,0 0,360",
                "Line | 8 10 0 0 | 0,11000,0 1000,11000,0",
                "Line String | 1 3 0 0 | 0,0,0 2000,0,0 3000,400,0",
                "Shape | 2 4 1 2 | 0,0,0 2000,3,0 2000,1000,0 0,1000,0 0,0,0",
                "Line String | 3 5 2 0 | 0,2000,0 2000,2000,0 3000,2500,0",
                "Shape | 4 6 3 1 | 0,4000,0 2000,4000,0 2000,5000,0 0,4000,0",
            }, lines.Take(6));
            // A quarter circle of radius 1000 needs 6 chords to stay within 10 UORs; thinning keeps them.
            AssertElement("Line String | 5 7 0 3", ArcPoints(6), lines[6]);
            // The quadratic y = 9000 + 2000u(1-u), x = 2000u: |C''| = 4000 needs 8 chords.
            AssertElement("Line String | 7 9 2 0", Enumerable.Range(0, 9).SelectMany(i => new[] { 250.0 * i, 9000 + 2000 * (i / 8.0) * (1 - i / 8.0), 0 }), lines[7]);
            Assert.Equal(8, lines.Length);
            ElementAgenda selection = new ElementAgenda();
            SelectionSetManager.BuildAgenda(ref selection);
            Assert.True(selection.IsEmpty);
        }

        [Fact]
        public void NothingSelectedSaysSoAndChangesNothing()
        {
            Open(LineString);
            SelectionSetManager.EmptyAll();
            string message = null;
            // The box is modal, so a timer on the forms' thread looks for it every 50 ms while the
            // click is still running, reads its text and closes it.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => !(form is GUI));
                if (box == null) return;
                timer.Stop();
                // The text is read by reflection from the box's private msgbox_text field.
                message = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                box.Close();
            };
            timer.Start();
            Assert.Empty(Thin("0,01"));
            Assert.Equal("Select elements to thin", message);
            // The session takes any key-in whose first two words are update view, so this prints
            // the model, which still holds the untouched line string.
            Session.Instance.Keyin("update view extended");
            Assert.Equal(new[] { LineString }, ViewLines());
        }

        [Fact]
        public void AnEmptyBoxThinsWithToleranceZero()
        {
            Open(LineString, QuarterArc);
            string[] lines = Thin("");
            Assert.Equal("0", window.Controls["Tolerance"].Text);
            // At tolerance 0 the 5 UOR bump is kept, so the replacement prints exactly as the
            // input line.
            Assert.Equal(LineString, lines[0]);
            // With no chord bound, the default angle step of 22.5 degrees strokes the arc.
            AssertElement("Line String | 5 7 0 3", ArcPoints(4), lines[1]);
        }

        [Fact]
        public void TheBoxLetsThroughDigitsBackspaceAndOneSeparator()
        {
            TextBox box = (TextBox)window.Controls["Tolerance"];
            Func<char, bool> swallowed = key =>
            {
                KeyPressEventArgs press = new KeyPressEventArgs(key);
                // OnKeyPress is protected, so it is invoked by reflection; a true Handled means
                // the box swallowed the key, and the text itself is not changed.
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { press });
                return press.Handled;
            };
            box.Text = "12";
            // With 12 in the box a letter is swallowed, while a digit, backspace and either
            // separator pass.
            Assert.Equal(new[] { true, false, false, false, false }, "a5\b,.".Select(swallowed));
            box.Text = "1,2";
            // Once the text holds a comma, both separators are swallowed.
            Assert.Equal(new[] { true, true }, ",.".Select(swallowed));
        }

        [Fact]
        public void MoreThan5000PointsAreSplitInto5000PointLineStrings()
        {
            // An arch of 10001 points, every one of them kept at tolerance 0.
            string arch = string.Join(" ", Enumerable.Range(0, 10001).Select(i => $"{10 * i},{i * (10000 - i)},0"));
            Open("Line String | 1 2 3 4 | " + arch, "Shape | 5 6 7 8 | " + arch);
            string[] lines = Thin("0");
            // Cutting at the last bar leaves the trailing space after the properties.
            Assert.Equal(new[] { "Complex Chain | 1 2 3 4 ", "Complex Shape | 5 6 7 8 " }, lines.Select(line => line.Substring(0, line.LastIndexOf('|'))));
            // Each line string starts where the one before ends; the shape's last ends at its first point.
            foreach (string[] components in lines.Select(line => line.Substring(line.LastIndexOf('|') + 1).Split(';').Select(c => c.Trim()).ToArray()))
            {
                // Components share their joining points: points 0 to 4999, then 4999 to 9998, then
                // 9998 to 10000, which is 3 points for the chain and 4 for the shape with its
                // closing 0,0,0.
                Assert.Equal(new[] { 5000, 5000 }, components.Take(2).Select(c => c.Split(' ').Length));
                // Point 4999 is at x 49990 and y 4999 times 5001, which is 24999999.
                Assert.StartsWith("49990,24999999,0 ", components[1]);
                Assert.StartsWith("99980,19996,0 99990,9999,0 100000,0,0", components[2]);
            }
            Assert.EndsWith("100000,0,0 0,0,0", lines[1]);
        }
    }
}
