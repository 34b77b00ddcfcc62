/*
 * Shows one employee's lunch order for the day, combining the first order's table and receipt
 * numbers, the total of all orders, the employee's details and the menu items from
 * BindingMenu.GetMenuDayViewModels.
 */
using com.albedex.fendaria.DataModels;
using com.albedex.fendaria.DataModels.Models.SupplyPoints;
using com.albedex.fendaria.DataModels.PrintPages;
using com.albedex.fendaria.DataModels.Variables;
using com.albedex.fendaria.DataModels.Variables.CheckPrinter;
using com.albedex.fendaria.Service.Service.SupplyPoints;
using com.albedex.fendaria.Service.SystemPrint;

namespace com.albedex.fendaria.Pages;

public partial class PageSupplyPointsDayLunch : ContentPage
{
  private readonly IServiceSupplyPointsLunch _service;

  /// <summary>
  /// Built once and shared by every instance of the page; each row's label shows the bound item's
  /// DescriptionMenu.
  /// </summary>
  private static readonly DataTemplate MenuItemTemplate = new DataTemplate(() =>
  {
    var label = new Label
    {
      Margin = new Thickness(0, 10),
      FontSize = 20,
      VerticalOptions = LayoutOptions.Center,
    };
    label.SetBinding(Label.TextProperty, "DescriptionMenu");
    return new ViewCell { View = label };
  });

  internal PageSupplyPointsDayLunch(List<OrderLunch> OrderLunchs, ItemEmployee itemEmployee)
  {
    InitializeComponent();
    _service = new ServiceSupplyPointsLunch();
    // OrderLunchs must hold at least one order: on an empty list orderlunch is null and the reads
    // below throw.
    var orderlunch = OrderLunchs.FirstOrDefault();
    // Only the first order's table and receipt appear, while Summ adds every order, so orders of
    // 150 and 200 show 350.
    BindingContext = new PageSupplyPointsDayLunchViewModel()
    {
      NumberTable = orderlunch.NumberTable,
      NumberCheque = orderlunch.NumberCheque,
      Summ = OrderLunchs.Sum(o => o.Summ),
      NameEmployee = itemEmployee.DescriptionEmployee,
      Workplaces = itemEmployee.DescriptionWorkplaces,
      OrderDayLunchs = BindingMenu.GetMenuDayViewModels(OrderLunchs),
    };
  }
}
