/*
 * Code-behind for a list cell that only loads its XAML layout.
 */
using Microsoft.Maui.Controls;

namespace com.albedex.fendaria.Pages;

public partial class CellBookedDay : ViewCell
{
	public CellBookedDay()
	{
        InitializeComponent();
    }
}
