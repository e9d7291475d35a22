namespace ZenteZo.Entities
{
    /// <summary>
    /// Location reply of the IP lookup service; each property is filled from the reply key of the
    /// same name.
    /// </summary>
    public class IPLocation
    {
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
        public string CountryName { get; set; }
        public string RegionName { get; set; }
        public string CityName { get; set; }
        public string TimeZone { get; set; }
    }
}
