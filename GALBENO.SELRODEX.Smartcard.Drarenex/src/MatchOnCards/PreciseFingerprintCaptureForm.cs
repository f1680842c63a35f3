/*
 * Runs a match-on-card fingerprint check in a small WinForms dialog. The fingerprint is compared
 * on the smart card, not on the PC. getBioMOCTemplate connects to the card exclusively, sends
 * SELBIOMANAGER, reads the public header and builds headerTemplate from it. One of two paths then
 * turns a fingerprint image into a verification template against that header: PerformMOCWithImage
 * uses supplied bitmap bytes, and performPreciseCaptureAndVerificationMOC does a live capture that
 * BioEventHandler previews. performMocVerificationWithSC sends the template's ValidationData to
 * the card in chunks and reads the match verdict from the card's status word. The header step must
 * run first because both paths read headerTemplate, and every path disconnects the shared reader
 * manager when it ends.
 */
using System;
using System.Windows.Forms;
using GALBENO.SELRODEX.Smartcard.PCSC;
using GALBENO.SELRODEX.Smartcard.SharedLogger;
using PreciseBiometrics.BMFH;

namespace GALBENO.SELRODEX.Smartcard.MatchOnCards {
    public class PreciseFingerprintCaptureForm : Form {
        private System.ComponentModel.IContainer components;
        private PictureBox uxFPPictureBox;
        private Label uxInfoLabel;
        private Button uxCloseButton;
        private Label uxQualityLabel;

        /// <summary>
        /// These are the values performMocVerificationWithSC writes to its result: 1 when the final
        /// command returns status 9000 and 0 when it returns 6300.
        /// </summary>
        private const int VERIFICATION_OK = 1;
        private const int VERIFICATION_NOT_OK = 0;

        private static readonly log4net.ILog log = LogFactory.GetLogger(
        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// selectBioManager sends these command bytes as they stand.
        /// </summary>
        internal static byte[] SELBIOMANAGER = { 0x00, 0xA4, 0x04, 0x00, 0x07, 0xA0, 0x00, 0x00, 0x00, 0x84, 0x00, 0x00 };
        /// <summary>
        /// Starts empty; getPublicHeader replaces it with a 118- or 121-byte header.
        /// </summary>
        private byte[] publicheader = new byte[0];
        /// <summary>
        /// Set by getBioMOCTemplate and passed to CreateVerificationTemplateFromImage on both
        /// verification paths, so the header read must succeed before any template is built.
        /// </summary>
        private BMFH_Template headerTemplate;
        /// <summary>
        /// The manager returned by SCReader.GetManager keeps the connection state, which is why
        /// getBioMOCTemplate checks IsConnected before connecting.
        /// </summary>
        private SCReader reader = SCReader.GetManager();
        /// <summary>
        /// Written only by the Close button handler and read through MOCResult.
        /// </summary>
        private bool mocResult = false;
        private BioMatch toolkit = new BioMatch();
        /// <summary>
        /// Each run overwrites this field and verifyMoCTemplate below.
        /// </summary>
        private BM_Image verifyMoCImage;
        private BMFH_Template verifyMoCTemplate;

        /// <summary>
        /// Stores the reader name for the Close button handler and wires the toolkit callback so
        /// capture progress is drawn on the form.
        /// </summary>
        public PreciseFingerprintCaptureForm(string readerName) {
            log.DebugFormat("PreciseFingerprintCaptureForm,Prefered Reader={0}", readerName);
            this.readerName = readerName;
            //Initialize form view
            InitializeComponent();
            // BioEventHandler casts its context to a PictureBox, so the capture call must hand it
            // one; performPreciseCaptureAndVerificationMOC passes uxFPPictureBox.
            toolkit.BiometricCallback += new BioMatch.BiometricEventHandler(BioEventHandler);
        }

        public bool MOCResult {
            get { return mocResult; }
        }

        public string readerName { get; set; }

        /// <summary>
        /// Verifies an already captured image instead of a live one. Returns true only when the
        /// card answers the final verification command with 9000; a failed step or a 6300 non-match
        /// returns false.
        /// </summary>
        public bool PerformMOCWithImage(string readerName, byte[] fingerprintImage) {
            if (fingerprintImage == null) { 
                throw new ArgumentNullException("fingerprintImage", "Null/Empty image");
            }
            log.DebugFormat("PerformMOCWithImage,Preferred Reader={0},Image len={1}", readerName,fingerprintImage.Length);
            int fingerEnrolledInCard=0;
            // A failure here returns before the try block, so the finally-disconnect does not run;
            // getBioMOCTemplate has already disconnected on its select and header failures.
            if (getBioMOCTemplate(readerName,out fingerEnrolledInCard) == false) {
                return false;
            }
            // The exclusive connection that the header read opened is released on every way out.
            try {
                log.Debug("Got Public header from SC");
                log.Info("Importing Image to Precise toolkit");
                if (toolkit.ImportImageFromBitmap(fingerprintImage, out verifyMoCImage) != BM_ReturnCode.OK) {
                    log.Warn("Importing Image failed");
                    return false;
                }
                log.Info("Importing Image successful. Creating verification template");
                // The template is built against the header read from this card, so it belongs to
                // the finger enrolled there.
                if (toolkit.CreateVerificationTemplateFromImage(verifyMoCImage, headerTemplate, out verifyMoCTemplate) != BM_ReturnCode.OK) {
                    log.Warn("Template creation failed");
                    return false;
                }
                int result = 0;
                log.Info("Template creation successful. Starting MOC verification");
                log.DebugFormat("MOC Template={0}", BitConverter.ToString(verifyMoCTemplate.ValidationData));
                // Use SELRODEX extension API to perform Match-on-Card
                if (performMocVerificationWithSC(verifyMoCTemplate.ValidationData, ref result) == false) {
                    log.InfoFormat("MOC verification failed");
                    return false;
                }
                // result is 1 only after a 9000 answer to the final command; a 6300 answer leaves
                // it 0.
                if (result == VERIFICATION_OK) {
                    log.InfoFormat("MOC verification sucessful, result={0}", result);
                    return true;
                } else {
                    log.InfoFormat("MOC verification failed, result={0}", result);
                    return false;
                }
            }
            finally {
                reader.Disconnect(SCardDisposition.Leave);
            }
        }
        /// <summary>
        /// Runs a live capture and match. It reads the card header, captures through the toolkit,
        /// builds the template, reconnects and sends the template to the card. The finally block
        /// closes the form and disconnects on every outcome. An empty or null reader name throws
        /// before any card access.
        /// </summary>
        public bool performPreciseCaptureAndVerificationMOC(string readerName) {
            if (string.IsNullOrEmpty(readerName) == true) {
                log.Warn("ArgumentNullException, readerName empty/null");
                throw new ArgumentNullException("readerName", "Null/Empty image");
            }
            int result = 0;
            int fingerEnrolledInCard = 0;
            if (getBioMOCTemplate(readerName, out fingerEnrolledInCard) == false) {
                log.InfoFormat("Error getting moc template");
                return false;
            }
            // The exclusive connection opened for the header read is dropped before capture and
            // opened again after the template is built.
            reader.Disconnect(SCardDisposition.Leave);
            try {
                BM_Reader bioReader = new BM_Reader(reader.CardHandle);
                log.Debug("Capturing Image from biometic reader,started.");
                // The picture box goes in as the callback context, so BioEventHandler draws each
                // preview frame into it while capture runs with a 15000 timeout.
                BM_ReturnCode ret = toolkit.CaptureImage(bioReader, 15000, out verifyMoCImage, uxFPPictureBox);
                log.DebugFormat("Capturing done, result={0}", ret);
                // Only OK continues. Cancel, timeout and every other code set the label and return
                // false, and the finally block still closes and disconnects.
                switch (ret) {
                    case BM_ReturnCode.OK:
                        uxInfoLabel.Text = "OK";
                        break;
                    case BM_ReturnCode.CANCELLED:
                        uxInfoLabel.Text = "CANCELLED";
                        return false;
                    case BM_ReturnCode.TIMED_OUT:
                        uxInfoLabel.Text = "TIMED OUT";
                        return false;
                    default:
                        uxInfoLabel.Text = "SERIOUS ERROR!";
                        return false;
                }
                log.DebugFormat("Creating verification template from captured image");
                if (toolkit.CreateVerificationTemplateFromImage(verifyMoCImage, headerTemplate, out verifyMoCTemplate) != BM_ReturnCode.OK) {
                    uxInfoLabel.Text = "SERIOUS ERROR!";
                    return false;
                }
                log.Debug("Verification template creation done");
                uxInfoLabel.Text = "Perform MoC...";
                // The capture is done: the card is connected again for the verification commands.
                reader.Connect(readerName, SCardAccessMode.Exclusive, SCardProtocolIdentifiers.T0 | SCardProtocolIdentifiers.T1);
                // Now, perform Match-on-Card
                // Use SELRODEX extension API to perform Match-on-Card
                log.Debug("Starting MOC, sending created template to SC");
                if (performMocVerificationWithSC(verifyMoCTemplate.ValidationData, ref result) == false) {
                    log.InfoFormat("MOC Failed in SC, result={0}", result);
                    uxInfoLabel.Text = "sending veification data to card failed.";
                    reader.Disconnect(SCardDisposition.Leave);
                    return false;
                }
                if (result == VERIFICATION_OK) {
                    log.InfoFormat("MOC Sucessfully done, result={0}", result);
                    uxInfoLabel.Text = "MATCH OK";
                    return true;
                } else {
                    // A non-match leaves the try block without a return and ends at the final
                    // return false, after the finally block has run.
                    log.InfoFormat("MOC Sucessfully failed, result={0}", result);
                    uxInfoLabel.Text = "MATCH FAILED";
                }
            }
            finally {
                // Close sits in finally, so the dialog closes after success, failure, non-match or
                // an exception alike.
                Close();
                reader.Disconnect(SCardDisposition.Leave);
            }
            return false;
        }
        //
        // callback
        //
        private void BioEventHandler(int token, object context) {
            BM_Image imageForViewing, imageForProcessing;
            int fingerCount = 0;
            BM_ImageCondition fingerImage = 0;
            BM_ImagePresent fingerPresent = 0;
            uint imageQuality = 0;
            // If the context is not a PictureBox, the cast throws InvalidCastException.
            PictureBox pictureBox = (PictureBox)context;
            // The stride argument rounds the width up to a multiple of 4: for the designer width
            // 157 it gives (156/4+1)*4 = 160.
            toolkit.CB_GetImageForViewing(
                token,
                (uint)pictureBox.Width,
                (uint)pictureBox.Height,
                (uint)((pictureBox.Width - 1) / 4 + 1) * 4,
                out imageForViewing,
                out imageQuality);
            // The previous preview is disposed once the new one is shown.
            System.Drawing.Image previousImage = pictureBox.Image;
            pictureBox.Image = imageForViewing.ToImage();
            if (previousImage != null) {
                previousImage.Dispose();
            }
            pictureBox.Refresh();
            toolkit.CB_FingerStatus(
                token,
                out imageForProcessing,
                out fingerCount,
                out fingerImage,
                out fingerPresent,
                BM_StatusOption.FINGER);
            uxInfoLabel.Text = fingerImage.ToString();
            // Refresh repaints the label at once rather than waiting for the next paint message.
            uxInfoLabel.Refresh();
        }
        //
        // getBioMOCTemplate
        // Connect to SC,Select BioManager Applet,Get Public Header,
        // Create Biometric MOC template
        //
        public bool getBioMOCTemplate(string readerName,out int fingerprintCode) {
            log.DebugFormat("Connecting to Reader to perform MOC");
            fingerprintCode = 0;
            if (reader.IsConnected== false) {
                if (reader.Connect(readerName, SCardAccessMode.Exclusive, SCardProtocolIdentifiers.T0 | SCardProtocolIdentifiers.T1) == false) {
                    log.WarnFormat("Unable to connect to reader in exclusive mode, readerName ={0}", readerName);
                    return false;
                }
            }
            log.DebugFormat("Selecting BIOManager");
            if (selectBioManager() == false) {
                log.WarnFormat("Error selecting Bio Manager applet");
                reader.Disconnect(SCardDisposition.Leave);
                return false;
            }
            if (getPublicHeader(ref publicheader) == false) {
                log.WarnFormat("Error getting public header.");
                reader.Disconnect(SCardDisposition.Leave);
                return false;
            }
            log.Debug("Creating biometric header template from SC public data");
            // publicheader was just filled by getPublicHeader, so the template reflects the card
            // that is connected now.
            headerTemplate = BMFH_Template.BMFH_CreateBiometricHeaderTemplate(publicheader);
            log.DebugFormat("Fingerprint Enrolled In Card={0},{1}", headerTemplate.Finger, (int)headerTemplate.Finger);
            fingerprintCode = (int)headerTemplate.Finger;
            log.Debug("Creating biometric header template from SC public data-Successful");

            return true;
        }
        /// <summary>
        /// Sends a 5-byte B0 34 command with P1 set to contId and Le 0x79 (121), and requires the
        /// last two response bytes to be 90 00. It keeps 121 bytes when the response is longer than
        /// 121 and byte 118 is C2, and 118 bytes otherwise. For example, a 123-byte reply with C2
        /// at index 118 gives a 121-byte head. contId is cast to a byte, so values above 255 wrap.
        /// </summary>
        private bool getPublicHeader(ref byte[] head, int contId) {
            byte[] command = new byte[255];
            byte[] response = new byte[258];
            command[0] = 0xB0;
            command[1] = 0x34;
            command[2] = (byte)contId;
            command[3] = 0x00;
            command[4] = 0x79;
            // The out parameter replaces the preallocated 258-byte buffer, so the status check
            // below uses the returned array's own length.
            int ret = reader.TransmitV2(command, 5, out response);
            if (ret != 0) {
                return false;
            }
            //  9000 indicates the transmission is OK.
            if (response[response.Length - 2] != 0x90 || response[response.Length - 1] != 0x00) {
                return false;
            }
            log.DebugFormat("FP Public Header={0}", BitConverter.ToString(response));
            //  Split response data into to two parts ,data field and sw1sw2.
            if (response.Length > 121 && response[118] == 0xC2) {
                log.InfoFormat("Found C2 Tag");
                head = new byte[121];
                System.Array.Copy(response, 0, head, 0, 121);
            }
            else {
                log.InfoFormat("NO C2 Tag found");
                head = new byte[118];
                System.Array.Copy(response, 0, head, 0, 118);
            }
            return true;
        }
        private bool getPublicHeader(ref byte[] head) {
            // The header is read from container 0; this is the overload getBioMOCTemplate calls.
            return getPublicHeader(ref head, 0);
        }
        //
        // performMocVerificationWithSC (uses OAF API for Match-on-Card)
        // perform 'CS' command in segments if verification data (from Enroll process) is too long
        //
        private bool performMocVerificationWithSC(byte[] verData, ref int result) {
            int maxLenVer = 250;
            int segments = verData.Length / maxLenVer;
            int leftOver = verData.Length % maxLenVer;
            byte[] command = new byte[300];
            byte[] response = new byte[300];
            int i;
            for (i = 0; i < segments; i++) {
                command[0] = 0xB0;
                command[1] = 0x32;
                command[2] = 0x00;
                if (i == 0) {
                    command[3] = 0x00;
                }
                else {
                    command[3] = 0x01;
                }
                // 250 fits in the single length byte, and with the 5-byte header a chunk stays
                // inside the 300-byte buffer.
                command[4] = (byte)maxLenVer;
                Array.Copy(verData, i * maxLenVer, command, 5, maxLenVer);
                int ret = reader.TransmitV2(command, (uint)(maxLenVer + 5), out response);
                if (ret != 0) {
                    return false;
                }
                //  The response does not contain any data field even if transmission is failed.
                if (response[response.Length - 2] != 0x90 || response[response.Length - 1] != 0x00) {
                    return false;
                }
            }
            // The remainder chunk carries P2 0x01, or 0x00 when it is the first and only chunk.
            if (leftOver > 0) {
                command[0] = 0xB0;
                command[1] = 0x32;
                command[2] = 0x00;
                command[3] = (byte)(segments == 0 ? 0x00 : 0x01);
                command[4] = (byte)leftOver;
                // After the loop i equals segments, so i * maxLenVer is the offset of the first
                // byte not yet sent.
                Array.Copy(verData, i * maxLenVer, command, 5, leftOver);
                int ret = reader.TransmitV2(command, (uint)(leftOver + 5), out response);
                if (ret != 0) {
                    return false;
                }
                //  The response does not contain any data field even if transmission is failed.
                if (response[response.Length - 2] != 0x90 || response[response.Length - 1] != 0x00) {
                    return false;
                }
            }
            //  p3 is set to 0x02 and perform the last 'CS' command
            command[0] = 0xB0;
            command[1] = 0x32;
            command[2] = 0x00;
            command[3] = 0x02;
            command[4] = 0x00;
            // The closing command carries no data and asks the card for the verdict.
            int r = reader.TransmitV2(command, 5, out response);
            if (r != 0) {
                return false;
            }

            if (response[response.Length - 2] == 0x90 && response[response.Length - 1] == 0x00) {
                result = VERIFICATION_OK;
                return true;
            }
            if (response[response.Length - 2] == 0x63 && response[response.Length - 1] == 0x00) {
                result = VERIFICATION_NOT_OK;
                return true;
            }
            // Any other status word returns false and leaves result as the caller set it; both
            // callers start it at 0.
            return false;
        }

        /// <summary>
        /// Succeeds when Transmit returns 0 and the first response byte is 0x90. It uses Transmit
        /// rather than TransmitV2 and checks the first byte instead of the last two.
        /// </summary>
        private bool selectBioManager() {
            byte[] response = new byte[255];
            int r = reader.Transmit(SELBIOMANAGER, out response);
            if (r == 0 && response[0] == 0x90)
                return true;
            else
                return false;
        }


        /// <summary>
        /// The Close button runs the whole live capture and match, and stores the outcome in
        /// mocResult. The form then closes from that method's finally block, and an empty
        /// readerName throws out of this handler.
        /// </summary>
        private void uxCloseButton_Click(object sender, EventArgs e) {
            mocResult=performPreciseCaptureAndVerificationMOC(readerName);
        }
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.uxFPPictureBox = new System.Windows.Forms.PictureBox();
            this.uxInfoLabel = new System.Windows.Forms.Label();
            this.uxCloseButton = new System.Windows.Forms.Button();
            this.uxQualityLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.uxFPPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // uxFPPictureBox
            // 
            this.uxFPPictureBox.Location = new System.Drawing.Point(35, 12);
            this.uxFPPictureBox.Name = "uxFPPictureBox";
            this.uxFPPictureBox.Size = new System.Drawing.Size(157, 159);
            this.uxFPPictureBox.TabIndex = 0;
            this.uxFPPictureBox.TabStop = false;
            // 
            // uxInfoLabel
            // 
            this.uxInfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uxInfoLabel.Location = new System.Drawing.Point(12, 183);
            this.uxInfoLabel.Name = "uxInfoLabel";
            this.uxInfoLabel.Size = new System.Drawing.Size(200, 22);
            this.uxInfoLabel.TabIndex = 1;
            // 
            // uxCloseButton
            // 
            this.uxCloseButton.Location = new System.Drawing.Point(137, 227);
            this.uxCloseButton.Name = "uxCloseButton";
            this.uxCloseButton.Size = new System.Drawing.Size(75, 23);
            this.uxCloseButton.TabIndex = 2;
            this.uxCloseButton.Text = "&Close";
            this.uxCloseButton.UseVisualStyleBackColor = true;
            this.uxCloseButton.Click += new System.EventHandler(this.uxCloseButton_Click);
            // 
            // uxQualityLabel
            // 
            this.uxQualityLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uxQualityLabel.Location = new System.Drawing.Point(12, 216);
            this.uxQualityLabel.Name = "uxQualityLabel";
            this.uxQualityLabel.Size = new System.Drawing.Size(100, 23);
            this.uxQualityLabel.TabIndex = 3;
            this.uxQualityLabel.Text = "Quality:";
            // 
            // PreciseFingerprintCaptureForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(224, 262);
            this.Controls.Add(this.uxQualityLabel);
            this.Controls.Add(this.uxCloseButton);
            this.Controls.Add(this.uxInfoLabel);
            this.Controls.Add(this.uxFPPictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "PreciseFingerprintCaptureForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Fingerprint Capture";
            ((System.ComponentModel.ISupportInitialize)(this.uxFPPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
