/*
 * Reads a Kuwait civil ID card through GemCard and maps its civil information fields into a
 * SmartcardData record for the extension host. The ReadInsertedCard overloads that read a card
 * funnel into readKWTCards, whose result lands in the smartcardData field and is read back through
 * the SmartcardData property. Names are joined from four parts, dates are rearranged from their
 * stored eight-character form into day/month/year text, and when IncludePhoto is set the photo is
 * converted to JPEG by running an external opj_decompress executable over temporary files.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using GALBENO.SELRODEX.Smartcard.Data;
using GALBENO.SELRODEX.Smartcard.Extension;
using KW.MIVAVEL.KuwaitIDCard;
using log4net;
using GALBENO.SELRODEX.Smartcard.SharedLogger;

namespace GALBENO.SELRODEX.Smartcard.GCC.KWT {
	public sealed class KWTCardManager : IExtension, ISmartcardReaderInterface {
		private static readonly ILog logger = LogFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// These keys must match the names CivilInfoDG passes to AddNewDataField exactly; the group
		/// indexer looks them up in a dictionary, so a mismatch throws KeyNotFoundException.
		/// </summary>
		private const string ARABIC_NAME_1 = "ARABIC NAME-1";
		private const string ARABIC_NAME_2 = "ARABIC NAME-2";
		private const string ARABIC_NAME_3 = "ARABIC NAME-3";
		private const string ARABIC_NAME_4 = "ARABIC NAME-4";
		private const string BIRTH_DATE = "BIRTH-DATE";
		private const string CARD_EXPIRY_DATE = "CARD-EXPIRY-DATE";
		private const string CARD_ISSUE_DATE = "CARD-ISSUE-DATE";
		private const string ENGLISH_NAME_1 = "LATIN-NAME-1";
		private const string ENGLISH_NAME_2 = "LATIN-NAME-2";
		private const string ENGLISH_NAME_3 = "LATIN-NAME-3";
		private const string ENGLISH_NAME_4 = "LATIN-NAME-4";
		private const string EXTENSION_NAME = "KWT";
		private const string GENDER = "SEX-LATIN-TEXT";
		private const string IDNUMBER = "CIVIL-NO";
		private const string NATIONALITY = "NATIONALITY-LATIN-ALPHA-CODE";
		/// <summary>
		/// Holds the result of the latest read; each read call overwrites it through an out
		/// argument.
		/// </summary>
		private SmartcardData smartcardData;

		public string ExtensionName {
			get {
				return EXTENSION_NAME;
			}
		}

		/// <summary>
		/// Of the Include flags, readKWTCards consults only IncludePhoto, which it also passes to
		/// GemCard.ReadCard.
		/// </summary>
		public bool IncludeAddress { get; set; }
		public bool IncludeEmploymentInfo { get; set; }

		/// <summary>
		/// Always reports false, and assigned values are discarded.
		/// </summary>
		public bool ToIncludeBiometricSupportInfo {
			get {
				return false;
			}

			set {
			}
		}

		public bool IncludeHealth { get; set; }
		public bool IncludeImmigrationInfo { get; set; }
		public bool IncludePersonInfo { get; set; }
		public bool IncludePhoto { get; set; }
		public bool IncludeSigature { get; set; }
		public bool IncludeTrafficInfo { get; set; }

		/// <summary>
		///     Response ATR for Kuwait Cards
		/// </summary>
		private string[] supportedATRs = new[] { "3B6A00008065A20142013D72D643", "3B6A00008065A20145013D72D643",
			"3B6A00008065A20147013D72D643", "3B6A00008065A20148013D72D643" };

		public KWTCardManager() {
		}

		public bool IsSmartcardExtension {
			get {
				return true;
			}
		}

		public string LastError {
			get {
				throw new NotImplementedException();
			}
		}

		public object ReaderManager {
			set {
				throw new NotImplementedException();
			}
		}

		public SmartcardData SmartcardData {
			get {
				return smartcardData;
			}
		}

		/// <summary>
		/// Passing null makes GemCard connect to the first reader that the PC/SC context lists.
		/// </summary>
		public bool ReadInsertedCard() {
			return readKWTCards(null, out smartcardData);
		}
        

		public string[] SupportedATRs {
			get {
				return supportedATRs;
			}
		}

		public bool IsATRSupported(string cardATR) {
			throw new NotImplementedException();
		}

		public bool ReadInsertedCard(string readerName) {
			return readKWTCards(readerName, out smartcardData);
		}

		public bool ReadInsertedCard(string readerName, string knownATRString) {
			return readKWTCards(readerName, out smartcardData);
		}

		public bool ReadInsertedCard(int readerId) {
			throw new NotImplementedException();
		}

		/// <summary>
		///     Reads Kuwait card
		/// </summary>
		public bool ReadInsertedCard(string readerName, bool IsIncludePersonalInfo, bool IsIncludePhoto,
			bool IsIncludeSignature, bool IsIncludeEmplymentInfo, bool IsIncludeAddress,
			bool IsIncludeTrafficInfo, bool IsIncludeImmigrationInfo) {
			return readKWTCards(readerName, out smartcardData);
		}

		/// <summary>
		/// Splits by fixed positions into the first four, next two and last two characters, so
		/// "19850312" gives {"1985","03","12"}; a value shorter than eight characters, such as a
		/// field that was all NUL bytes and trimmed to empty, throws ArgumentOutOfRangeException.
		/// </summary>
		private string[] getParsedDate(string dateString) {
			var date = new string[3];
			date[0] = dateString.Substring(0, 4);
			date[1] = dateString.Substring(4, 2);
			date[2] = dateString.Substring(6, 2);
			return date;
		}

		private bool readKWTCards(string readerName, out SmartcardData smartCardData) {
			// Because the out parameter aliases the smartcardData field, this replaces the
			// previous result with an empty record before the card is touched, so a read that
			// throws leaves SmartcardData empty rather than stale.
			smartCardData = new SmartcardData();
			var gemCard = new GemCard();
			// Errors inside GemCard.ReadCard are thrown rather than returned, so they propagate
			// out of this method and out of the ReadInsertedCard overloads.
			if (gemCard.ReadCard(readerName, IncludePhoto)) {
				logger.Debug(gemCard.CivilIDApp.CivilInfo.Data);
				smartCardData.IdNumber = gemCard.CivilIDApp.CivilInfo[IDNUMBER].Value;

				// Each part is the field text with only trailing NUL bytes removed, so empty parts
				// still leave their separating spaces.
				smartCardData.EnglishFullName = $"{gemCard.CivilIDApp.CivilInfo[ENGLISH_NAME_1].Value} {gemCard.CivilIDApp.CivilInfo[ENGLISH_NAME_2].Value} {gemCard.CivilIDApp.CivilInfo[ENGLISH_NAME_3].Value} {gemCard.CivilIDApp.CivilInfo[ENGLISH_NAME_4].Value}";

				smartCardData.ArabicFullName = $"{gemCard.CivilIDApp.CivilInfo[ARABIC_NAME_1].Value} {gemCard.CivilIDApp.CivilInfo[ARABIC_NAME_2].Value} {gemCard.CivilIDApp.CivilInfo[ARABIC_NAME_3].Value} {gemCard.CivilIDApp.CivilInfo[ARABIC_NAME_4].Value}";

				smartCardData.Gender = gemCard.CivilIDApp.CivilInfo[GENDER].Value;

				var dates = getParsedDate(gemCard.CivilIDApp.CivilInfo[CARD_EXPIRY_DATE].Value);
				// Reorders the pieces last, middle, first, so "19850312" becomes "12/03/1985".
				smartCardData.CardexpiryDate = string.Format("{2}/{1}/{0}", dates[0], dates[1], dates[2]);

				dates = getParsedDate(gemCard.CivilIDApp.CivilInfo[CARD_ISSUE_DATE].Value);
				smartCardData.CardIssueDate = string.Format("{2}/{1}/{0}", dates[0], dates[1], dates[2]);

				dates = getParsedDate(gemCard.CivilIDApp.CivilInfo[BIRTH_DATE].Value);
				smartCardData.BirthDate = string.Format("{2}/{1}/{0}", dates[0], dates[1], dates[2]);

				smartCardData.NationalityCode = gemCard.CivilIDApp.CivilInfo[NATIONALITY].Value;

				// BLOCK-NO is a three-character UTF8Arabic field, read as six bytes, and is stored
				// in the miscellaneous map under "BlockNo".
				smartCardData.MiscellaneousTextData.Add("BlockNo", gemCard.CivilIDApp.CivilInfo["BLOCK-NO"].Value);

				if (IncludePhoto) {
					try {
						// The whole 4096-byte PHOTO field is passed, including any bytes after the
						// image. Failures such as Process.Start throwing for a missing decoder are
						// logged below and leave Photo unset, while a null from the converter is
						// stored as it is.
						smartCardData.Photo = convertJp2ToJpg(gemCard.CivilIDApp.Photo["PHOTO"].BinValue);
					} catch (Exception ex) {
						logger.Warn("JPEG2000 to JPG conversion Exception", ex);
					}
				}
				smartCardData.CardCountry = EXTENSION_NAME;
				// Country and version are fixed labels, set only after a successful read.
				smartCardData.CardVersion = "V1";
				return true;
			}
			return false;
		}

		/// <summary>
		/// Decodes by running opj_decompress from the assembly folder on temporary files. The
		/// input is written as .j2k and the output read back as .bmp, then re-encoded as JPEG at
		/// quality 75. Returns null when the process cannot start or exits nonzero.
		/// </summary>
		private byte[] convertJp2ToJpg(byte[] jp2ImageByteArray) {
			// Random names in the temporary folder; no file is created until the input is written.
			var tempInputFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".j2k");
			// opj_decompress picks its output format from this file extension.
			var tempOutFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bmp");

			// Paths are quoted because the temporary folder may contain spaces.
			var parameters = string.Format(
				"-i \"{0}\" -o \"{1}\"",
				tempInputFileName,
				tempOutFileName
			);
			// The decoder is run from the folder that holds this assembly, not looked up on the
			// system path.
			var openJpegPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly()
				.Location), "opj_decompress");

			logger.InfoFormat("Converting JP2 To Bmp, J2K={0}, BMP={1}, OpenJPEGPath={2}, Arg={3}", tempInputFileName,
				tempOutFileName, openJpegPath, parameters);

			File.WriteAllBytes(tempInputFileName, jp2ImageByteArray);

			var info = new ProcessStartInfo(openJpegPath, parameters);
			info.CreateNoWindow = false;
			// Shell execution is off, so the file is started directly as a process.
			info.UseShellExecute = false;
			info.WindowStyle = ProcessWindowStyle.Hidden;
			try {
				using (var proc = Process.Start(info)) {
					if (proc != null) {
						// Waits with no timeout, so a decoder that never exits blocks the whole
						// card read.
						proc.WaitForExit();

						logger.InfoFormat("Converting Exit code={0}", proc.ExitCode);

						if (proc.ExitCode == 0) {
							//successful Conversion
							//read output file into image
							using (var original = Image.FromFile(tempOutFileName)) {
								using (var ms = new MemoryStream()) {
									var eParams = new System.Drawing.Imaging.EncoderParameters(1);
									eParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 75L);
									// getEncoder supplies the JPEG codec info that the quality
									// parameter is applied through.
									original.Save(ms, getEncoder(System.Drawing.Imaging.ImageFormat.Jpeg), eParams);
									return ms.ToArray();
								}
							}
						}
					}
				}
			} finally {
				// Deletion happens on every way out, after the image is disposed, because
				// Image.FromFile keeps the bitmap file locked while the image is open. Delete
				// errors are ignored so that the JPEG is still returned.
				try
				{
					File.Delete(tempInputFileName);
					File.Delete(tempOutFileName);
				}
				catch (Exception) {
				}
			}
			// Reached when Process.Start returns no process or the decoder exits with a nonzero
			// code.
			return null;
		}

		/// <summary>
		/// Scans the installed image decoders for one whose FormatID equals the format's Guid,
		/// returning the first match or null when none matches.
		/// </summary>
		private static System.Drawing.Imaging.ImageCodecInfo getEncoder(System.Drawing.Imaging.ImageFormat format)
		{
			var codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();
			foreach (var codec in codecs)
			{
				if (codec.FormatID == format.Guid)
				{
					return codec;
				}
			}
			return null;
		}

		public bool GetMOCBiometricInfo(string readerName, out int fingerId) {
			throw new NotImplementedException();
		}

		public bool VerifyBiometricInfoWithImageArray(string readerName, byte[] biometricInfo) {
			throw new NotImplementedException();
		}

		public bool CaptureAndVerifyFingerprint(string readerName) {
			throw new NotImplementedException();
		}
	}
}
