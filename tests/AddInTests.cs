/*
 * Loads the add-in with the session's mdl load key-in and checks its window by form name and
 * title. After that window is closed, two thinelement dialog key-ins leave a single window open.
 * Tests run one at a time because they share the session, the console and the open forms.
 */
using System.Linq;
using System.Windows.Forms;
using Bentley.MstnPlatformNET;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The add-in started as its host starts it, through the session's key-ins.</summary>
    public class AddInTests
    {
        internal static Form[] Windows()
        {
            return Application.OpenForms.Cast<Form>().Where(form => form.Name == "MS_ThinElement").ToArray();
        }

        [Fact]
        public void LoadingOpensTheWindowAndTheKeyinReopensItOnce()
        {
            Session.Instance.Keyin("mdl load thinelement");
            Form window = Assert.Single(Windows());
            Assert.Equal("Thin element", window.Text);
            window.Close();
            Assert.Empty(Windows());
            Session.Instance.Keyin("thinelement dialog");
            Session.Instance.Keyin("thinelement dialog");
            Assert.Single(Windows()).Close();
        }
    }
}
