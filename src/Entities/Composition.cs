namespace com.albedex.fendaria.Entities
{
    /// <summary>One nutritional value of a dish (per portion or per 100 grams).</summary>
    public class Composition
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
