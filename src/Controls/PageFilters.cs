global using com.albedex.fendaria.Controls;
using com.albedex.fendaria.Entities;

namespace com.albedex.fendaria.Controls
{
    /// <summary>A page whose list PagePickerDate filters by a date range.</summary>
    public interface IPageDateRangeFilter
    {
        DateTime? CurrentFrom { get; }
        DateTime? CurrentTo { get; }
        void SetDateFilter(DateTime? from, DateTime? to);
    }

    /// <summary>A page whose list PagePickerSupplyPoints filters by supply point (null: all).</summary>
    public interface IPageSupplyPointFilter
    {
        bool SupportReset { get; }
        string FilterTitle { get; }
        string FilterDescription { get; }
        void SetSupplyPointFilter(SupplyPointItem Item);
    }

    /// <summary>A page whose list PagePickerState filters by order state (an OrderState).</summary>
    public interface IPageStateFilter
    {
        void SetStateFilter(object itemSelected);
    }
}
