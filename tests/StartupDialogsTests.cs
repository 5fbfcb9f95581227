/*
 * Checks two small dialogs: the startup announcement, which shows a picture and closes with OK or
 * Cancel, and the DigiPay question, whose two answers each post one payment request to the web
 * API.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Newtonsoft.Json.Linq;
using PluginInterface;
using Xunit;

namespace AdsPanel.Tests
{
    public class StartupDialogsTests
    {
        [Fact]
        public void AnnouncementShowsThePictureAndClosesWithOkOnClickAndCancelOnClose()
        {
            using (FStartupAnnouncementImg form = new FStartupAnnouncementImg())
            {
                form.the_image = new Bitmap(40, 30);
                form.Show();
                Ui.Pump();
                Assert.Equal(new Size(40, 30), form.pImg.BackgroundImage.Size);
                // Showing the form moves the_image onto pImg and clears the field.
                Assert.Null(form.the_image);

                Ui.Click(form.pImg);
                Assert.Equal(DialogResult.OK, form.DialogResult);

                Ui.Field<Button>(form, "closeBtn").PerformClick();
                Assert.Equal(DialogResult.Cancel, form.DialogResult);
            }
        }

        [Theory]
        [InlineData("btnYes", true)]
        [InlineData("btnNo", false)]
        public void EachDigiPayAnswerSendsTheRequestWithItsLinkChoiceAndClosesWithOk(string button, bool withLink)
        {
            // The server records each call. Its reply says the payment is not yet made, and the
            // form still closes with OK.
            using (RecordingServer server = new RecordingServer((path, body) => "{\"paid\":false}"))
            using (FDigiPayReq_Ask form = new FDigiPayReq_Ask())
            {
                FormPlugin.WebApiUrl = server.Url;
                form.Show();
                Ui.Field<SimpleButton>(form, button).PerformClick();

                Assert.Equal(DialogResult.OK, form.DialogResult);
                var request = server.Requests.Single();
                Assert.Equal("Qpaycall.Req_Full", request.Key);
                // Yes sends withLink true and No sends false.
                Assert.Equal(withLink, (bool)JObject.Parse(request.Value)["withLink"]);
            }
        }
    }
}
