// Stand-in for the fingerprint toolkit and sensor PreciseBiometrics.BMFH, which no registry
// serves. Only the members the match-on-card form calls.
//   The card's public biometric header (118 bytes, or 121 with a C2 tag at 118): byte 0 is the
//   enrolled finger (BMFH_Finger).
//   A verification template (ValidationData, 257 bytes) is the header's finger byte and then
//   the mean grey level of each cell of a 16 x 16 grid laid over the fingerprint image, row by
//   row: the same image gives the same template, another image another one. The card compares
//   it with the template it holds.
//   The sensor is a device: a capture takes its image from the file that the environment
//   variable BMFH_SENSOR_IMAGE names (no such file: the capture times out), and calls the
//   BiometricCallback once with the image, as a capture does.
using System;
using System.Drawing;
using System.IO;

namespace PreciseBiometrics.BMFH
{
    public enum BM_ReturnCode
    {
        OK,
        CANCELLED,
        TIMED_OUT,
        ERROR
    }

    public enum BM_ImageCondition
    {
        GOOD,
        NO_FINGER
    }

    public enum BM_ImagePresent
    {
        NOT_PRESENT,
        PRESENT
    }

    public enum BM_StatusOption
    {
        FINGER
    }

    public enum BMFH_Finger
    {
        UNKNOWN,
        RIGHT_THUMB,
        RIGHT_INDEX,
        RIGHT_MIDDLE,
        RIGHT_RING,
        RIGHT_LITTLE,
        LEFT_THUMB,
        LEFT_INDEX,
        LEFT_MIDDLE,
        LEFT_RING,
        LEFT_LITTLE
    }

    public class BM_Reader
    {
        public BM_Reader(IntPtr cardHandle)
        {
            CardHandle = cardHandle;
        }

        public IntPtr CardHandle { get; private set; }
    }

    public class BM_Image
    {
        internal BM_Image(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        internal Bitmap Bitmap { get; private set; }

        public Image ToImage()
        {
            return new Bitmap(Bitmap);
        }
    }

    public class BMFH_Template
    {
        public BMFH_Finger Finger { get; private set; }
        public byte[] ValidationData { get; private set; }

        public static BMFH_Template BMFH_CreateBiometricHeaderTemplate(byte[] header)
        {
            return new BMFH_Template { Finger = (BMFH_Finger)header[0] };
        }

        internal static BMFH_Template FromImage(BM_Image image, BMFH_Template header)
        {
            const int grid = 16;
            byte[] data = new byte[1 + grid * grid];
            data[0] = (byte)header.Finger;
            Bitmap bitmap = image.Bitmap;
            for (int row = 0; row < grid; row++)
            {
                for (int column = 0; column < grid; column++)
                {
                    int sum = 0, count = 0;
                    for (int y = row * bitmap.Height / grid; y < (row + 1) * bitmap.Height / grid; y++)
                    {
                        for (int x = column * bitmap.Width / grid; x < (column + 1) * bitmap.Width / grid; x++)
                        {
                            Color pixel = bitmap.GetPixel(x, y);
                            sum += (pixel.R + pixel.G + pixel.B) / 3;
                            count++;
                        }
                    }
                    data[1 + row * grid + column] = (byte)(count == 0 ? 0 : sum / count);
                }
            }
            return new BMFH_Template { Finger = header.Finger, ValidationData = data };
        }
    }

    public class BioMatch
    {
        public delegate void BiometricEventHandler(int token, object context);

        public event BiometricEventHandler BiometricCallback;

        private BM_Image captured;

        public BM_ReturnCode ImportImageFromBitmap(byte[] bitmap, out BM_Image image)
        {
            image = null;
            try
            {
                // The copy reads the picture, so bytes that are no image fail here.
                image = new BM_Image(new Bitmap(Image.FromStream(new MemoryStream(bitmap))));
            }
            catch (ArgumentException)
            {
                // Bytes that are no image.
                return BM_ReturnCode.ERROR;
            }
            return BM_ReturnCode.OK;
        }

        public BM_ReturnCode CreateVerificationTemplateFromImage(BM_Image image, BMFH_Template header, out BMFH_Template verificationTemplate)
        {
            verificationTemplate = BMFH_Template.FromImage(image, header);
            return BM_ReturnCode.OK;
        }

        public BM_ReturnCode CaptureImage(BM_Reader reader, int timeout, out BM_Image image, object context)
        {
            image = null;
            string file = Environment.GetEnvironmentVariable("BMFH_SENSOR_IMAGE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return BM_ReturnCode.TIMED_OUT;
            }
            ImportImageFromBitmap(File.ReadAllBytes(file), out captured);
            if (BiometricCallback != null)
            {
                BiometricCallback(1, context);
            }
            image = captured;
            return BM_ReturnCode.OK;
        }

        public BM_ReturnCode CB_GetImageForViewing(int token, uint width, uint height, uint stride, out BM_Image image, out uint quality)
        {
            image = new BM_Image(new Bitmap(captured.Bitmap, (int)width, (int)height));
            quality = 100;
            return BM_ReturnCode.OK;
        }

        public BM_ReturnCode CB_FingerStatus(int token, out BM_Image imageForProcessing, out int fingerCount, out BM_ImageCondition condition, out BM_ImagePresent present, BM_StatusOption option)
        {
            imageForProcessing = captured;
            fingerCount = 1;
            condition = BM_ImageCondition.GOOD;
            present = BM_ImagePresent.PRESENT;
            return BM_ReturnCode.OK;
        }
    }
}
