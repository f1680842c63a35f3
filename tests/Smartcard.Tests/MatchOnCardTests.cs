using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GALBENO.SELRODEX.Smartcard;
using GALBENO.SELRODEX.Smartcard.IDCardManager;
using GALBENO.SELRODEX.Smartcard.PCSC;
using Xunit;

namespace Smartcard.Tests
{
    /// <summary>
    /// Match-on-card through the manager and the two dialogs of the TALVANOR extension; the
    /// dialogs need a display (the test command runs under Xvfb).
    /// </summary>
    public class MatchOnCardTests
    {
        private static readonly string Enrolled = VirtualCard.CardFile("finger-enrolled.png");
        private static readonly string Other = VirtualCard.CardFile("finger-other.png");

        [Fact]
        public void VerifiesImageFileAgainstEnrolledFinger()
        {
            using (new VirtualCard("talvanor-v2.1.json"))
            {
                CardManager manager = new CardManager();
                Assert.True(manager.ReadCard());
                try
                {
                    Assert.True(manager.VerifyBiometricInfoWithImage(VirtualCard.Reader0, Enrolled));
                    Assert.False(manager.VerifyBiometricInfoWithImage(VirtualCard.Reader0, Other));
                    Assert.Throws<ArgumentException>(() => manager.VerifyBiometricInfoWithImage(VirtualCard.Reader0, Enrolled + ".missing"));
                }
                finally
                {
                    manager.ShutDownSCManager();
                }
            }
        }

        [Fact]
        public void GivesEnrolledFingerAndVerifiesImageBytes()
        {
            using (new VirtualCard("talvanor-v2.json"))
            {
                CardManager manager = new CardManager();
                Assert.True(manager.ReadCard());
                try
                {
                    int fingerId;
                    Assert.True(manager.GetBiometricInfo(VirtualCard.Reader0, out fingerId));
                    Assert.Equal(6, fingerId);
                    Assert.True(manager.VerifyBiometricInfo(VirtualCard.Reader0, File.ReadAllBytes(Enrolled)));
                    Assert.False(manager.VerifyBiometricInfo(VirtualCard.Reader0, File.ReadAllBytes(Other)));
                    Assert.False(manager.VerifyBiometricInfo(VirtualCard.Reader0, new byte[] { 1, 2, 3 }));
                }
                finally
                {
                    manager.ShutDownSCManager();
                }
            }
        }

        [Fact]
        public void CaptureDialogVerifiesTheSensorImage()
        {
            using (new VirtualCard("talvanor-v2.1.json"))
            {
                TALVANORCardManager extension = new TALVANORCardManager();
                extension.ReaderManager = SCReader.GetManager();
                Assert.True(extension.ReadInsertedCard(VirtualCard.Reader0));
                Environment.SetEnvironmentVariable("BMFH_SENSOR_IMAGE", Enrolled);
                string shownResult = null;
                bool shownImage = false;
                WhenShown("Fingerprint Capture", form =>
                {
                    ((Button)form.Controls.Find("uxCloseButton", false)[0]).PerformClick();
                    shownResult = form.Controls.Find("uxInfoLabel", false)[0].Text;
                    shownImage = ((PictureBox)form.Controls.Find("uxFPPictureBox", false)[0]).Image != null;
                });
                try
                {
                    Assert.True(extension.CaptureAndVerifyFingerprint(VirtualCard.Reader0));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("BMFH_SENSOR_IMAGE", null);
                }
                Assert.Equal("MATCH OK", shownResult);
                Assert.True(shownImage);
            }
        }

        [Fact]
        public void InputBoxAnswersOkWithTypedTextOrCancel()
        {
            string value = "first";
            string shownText = null, shownPrompt = null;
            WhenShown("Title", form =>
            {
                shownText = form.Controls.OfType<TextBox>().Single().Text;
                shownPrompt = form.Controls.OfType<Label>().Single().Text;
                form.Controls.OfType<TextBox>().Single().Text = "typed";
                PressKey(form, Keys.Enter);
            });
            Assert.Equal(DialogResult.OK, InputDialog.InputBox("Title", "Prompt", ref value));
            Assert.Equal("first", shownText);
            Assert.Equal("Prompt", shownPrompt);
            Assert.Equal("typed", value);

            WhenShown("Title", form => PressKey(form, Keys.Escape));
            Assert.Equal(DialogResult.Cancel, InputDialog.InputBox("Title", "Prompt", ref value));
        }

        /// <summary>
        /// A dialog key as the form handles it from the keyboard.
        /// </summary>
        private static void PressKey(Form form, Keys key)
        {
            typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { key });
        }

        /// <summary>
        /// Runs act on the form with this title once a modal loop shows it.
        /// </summary>
        private static void WhenShown(string title, Action<Form> act)
        {
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible);
                if (form != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    act(form);
                }
            };
            timer.Start();
        }
    }
}
