/*
 * Stand-in for ZXing.Net.MAUI's BarcodeGeneratorView (the package is not served here). It encodes
 * Value in Format for real with ZXing.Net and keeps the encoded modules in Matrix (true = dark), which
 * a host or a test reads in place of the drawn picture.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ZXing.Common;

namespace ZXing.Net.Maui.Controls
{
    public class BarcodeGeneratorView : View
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(BarcodeGeneratorView), null, propertyChanged: Encode);

        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(BarcodeFormat), typeof(BarcodeGeneratorView), BarcodeFormat.QrCode, propertyChanged: Encode);

        public static readonly BindableProperty ForegroundColorProperty =
            BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(BarcodeGeneratorView), Colors.Black);

        public static readonly BindableProperty BarcodeMarginProperty =
            BindableProperty.Create(nameof(BarcodeMargin), typeof(int), typeof(BarcodeGeneratorView), 1, propertyChanged: Encode);

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public BarcodeFormat Format
        {
            get => (BarcodeFormat)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        public Color ForegroundColor
        {
            get => (Color)GetValue(ForegroundColorProperty);
            set => SetValue(ForegroundColorProperty, value);
        }

        public int BarcodeMargin
        {
            get => (int)GetValue(BarcodeMarginProperty);
            set => SetValue(BarcodeMarginProperty, value);
        }

        /// <summary>The encoded barcode of Value in Format; null when Value is empty or can't be encoded.</summary>
        public BitMatrix Matrix { get; private set; }

        static void Encode(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (BarcodeGeneratorView)bindable;
            view.Matrix = null;
            if (string.IsNullOrEmpty(view.Value))
                return;
            try
            {
                var writer = new BarcodeWriterGeneric
                {
                    Format = BarcodeFormats.ToZXing(view.Format),
                    Options = new EncodingOptions { Margin = view.BarcodeMargin }
                };
                view.Matrix = writer.Encode(view.Value);
            }
            catch (System.ArgumentException)
            {
                // content that the format can't hold: nothing drawn
            }
        }
    }
}
