namespace ZalroVel.Models
{
    /// <summary>
    /// An entry of a pick list: the code kept and the name shown.
    /// </summary>
    public class BaseInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// A search hit, known by its Id.
    /// </summary>
    public class BaseSearchResult
    {
        public string Id { get; set; }
    }
}
