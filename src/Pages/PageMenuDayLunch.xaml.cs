/*
 * Code-behind for the day's menu page, whose XAML lists Dishes by Description and piattoDesc; the
 * constructor shown here runs no code and assigns no BindingContext.
 */
using System.Xml.Serialization;
using com.albedex.fendaria;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using com.albedex.fendaria.Pages.PasswordOptionsDayLunch;

namespace com.albedex.fendaria.Pages;

public partial class PageMenuDayLunch : ContentPage
{
    public PageMenuDayLunch()
    {
    }
}
