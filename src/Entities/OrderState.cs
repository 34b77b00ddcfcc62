namespace com.albedex.fendaria.Entities
{
    /// <summary>A state of the orders in the archive, as PagePickerState lists it ("TUTTI": no filter).</summary>
    public class OrderState
    {
        public string DisplayName { get; set; }
    }
}
