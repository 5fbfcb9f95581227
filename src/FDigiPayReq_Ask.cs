/*
 * A dialog whose two buttons send the same server request, differing only in the withLink flag
 * (true for Yes, false for No). Both buttons then close the dialog with OK.
 */
using System;
using System.Windows.Forms;
using PluginInterface;

namespace AdsPanel
{
    public partial class FDigiPayReq_Ask : FormPlugin
    {
        public FDigiPayReq_Ask()
        {
            InitializeComponent();
        }

        private void FDigiPayReq_Ask_Load(object sender, EventArgs e)
        {

        }

        private void btnYes_Click(object sender, EventArgs e)
        {
            DigiPayReqFull(true);
            // No also ends with OK, so the result alone does not show which button was chosen.
            this.DialogResult = DialogResult.OK;
        }

        private void btnNo_Click(object sender, EventArgs e)
        {
            DigiPayReqFull(false);
            this.DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// Calls Qpaycall.Req_Full with withLink as its only parameter, while ShowLoading shows a
        /// wait message during the call.
        /// </summary>
        private void DigiPayReqFull(bool withLink)
        {
            ShowLoading(
                (callBackValue) =>
                {
                    string answer = string.Empty;
                    string result =
                        PluginHelper.FillAnswer
                        (
                            out answer,
                            "Qpaycall.Req_Full",
                            new WebApi.Parameter("withLink", withLink)
                        );
                    return null;
                },
            "Түр хүлээнэ үү");
        }
    }
}
