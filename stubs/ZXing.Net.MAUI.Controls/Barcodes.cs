/*
 * Stand-in for the ZXing.Net.MAUI types of namespace ZXing.Net.Maui (the package is not served here):
 * the barcode formats, a detected result, the detection event's arguments and the reader options.
 */
using System;

namespace ZXing.Net.Maui
{
    [Flags]
    public enum BarcodeFormat
    {
        Aztec = 1,
        Codabar = 2,
        Code39 = 4,
        Code93 = 8,
        Code128 = 16,
        DataMatrix = 32,
        Ean8 = 64,
        Ean13 = 128,
        Itf = 256,
        Pdf417 = 1024,
        QrCode = 2048,
        UpcA = 16384,
        UpcE = 32768,
    }

    public class BarcodeResult
    {
        public string Value { get; set; }
        public BarcodeFormat Format { get; set; }
    }

    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results) => Results = results;

        public BarcodeResult[] Results { get; }
    }

    public class BarcodeReaderOptions
    {
        public BarcodeFormat Formats { get; set; } = BarcodeFormat.QrCode;
        public bool AutoRotate { get; set; }
        public bool Multiple { get; set; }
        public bool TryHarder { get; set; }
    }

    public enum CameraLocation
    {
        Rear,
        Front
    }

    static class BarcodeFormats
    {
        /// <summary>The ZXing.Net format of a single format.</summary>
        public static ZXing.BarcodeFormat ToZXing(BarcodeFormat format) => format switch
        {
            BarcodeFormat.Aztec => ZXing.BarcodeFormat.AZTEC,
            BarcodeFormat.Codabar => ZXing.BarcodeFormat.CODABAR,
            BarcodeFormat.Code39 => ZXing.BarcodeFormat.CODE_39,
            BarcodeFormat.Code93 => ZXing.BarcodeFormat.CODE_93,
            BarcodeFormat.Code128 => ZXing.BarcodeFormat.CODE_128,
            BarcodeFormat.DataMatrix => ZXing.BarcodeFormat.DATA_MATRIX,
            BarcodeFormat.Ean8 => ZXing.BarcodeFormat.EAN_8,
            BarcodeFormat.Ean13 => ZXing.BarcodeFormat.EAN_13,
            BarcodeFormat.Itf => ZXing.BarcodeFormat.ITF,
            BarcodeFormat.Pdf417 => ZXing.BarcodeFormat.PDF_417,
            BarcodeFormat.UpcA => ZXing.BarcodeFormat.UPC_A,
            BarcodeFormat.UpcE => ZXing.BarcodeFormat.UPC_E,
            _ => ZXing.BarcodeFormat.QR_CODE,
        };
    }
}
