/*
 * Stand-in for ZXing.Net.MAUI's CameraBarcodeReaderView (the package is not served here). There is no
 * camera: the host, as the device, hands in what the camera saw through Detect, which raises
 * BarcodesDetected as the real view does while IsDetecting is on and the format is among Options.Formats.
 */
using System;
using Microsoft.Maui.Controls;

namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : View
    {
        public static readonly BindableProperty IsDetectingProperty =
            BindableProperty.Create(nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);

        public static readonly BindableProperty OptionsProperty =
            BindableProperty.Create(nameof(Options), typeof(BarcodeReaderOptions), typeof(CameraBarcodeReaderView), null,
                defaultValueCreator: _ => new BarcodeReaderOptions());

        public static readonly BindableProperty CameraLocationProperty =
            BindableProperty.Create(nameof(CameraLocation), typeof(CameraLocation), typeof(CameraBarcodeReaderView), CameraLocation.Rear);

        public static readonly BindableProperty IsTorchOnProperty =
            BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(CameraBarcodeReaderView), false);

        public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

        public bool IsDetecting
        {
            get => (bool)GetValue(IsDetectingProperty);
            set => SetValue(IsDetectingProperty, value);
        }

        public BarcodeReaderOptions Options
        {
            get => (BarcodeReaderOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        public CameraLocation CameraLocation
        {
            get => (CameraLocation)GetValue(CameraLocationProperty);
            set => SetValue(CameraLocationProperty, value);
        }

        public bool IsTorchOn
        {
            get => (bool)GetValue(IsTorchOnProperty);
            set => SetValue(IsTorchOnProperty, value);
        }

        /// <summary>
        /// The host's camera saw a code: raises BarcodesDetected when the view is detecting and reads that
        /// format. Returns whether the event was raised.
        /// </summary>
        public bool Detect(string text, BarcodeFormat format = BarcodeFormat.QrCode)
        {
            if (!IsDetecting || (Options != null && (Options.Formats & format) == 0))
                return false;
            BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(new[] { new BarcodeResult { Value = text, Format = format } }));
            return true;
        }
    }
}
