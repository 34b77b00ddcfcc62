/*
 * Code-behind for a reusable view holding one unnamed date picker formatted as yyyy-MM-dd; the
 * constructor only loads that XAML.
 */
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Microsoft.Maui.Layouts;

namespace com.albedex.fendaria.Pages;

public partial class ViewPickerDate : ContentView
{
    public ViewPickerDate()
    {
        InitializeComponent();
    }
}
