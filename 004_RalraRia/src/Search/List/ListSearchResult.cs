namespace RalraRia.Search.List
{
    /// <summary>
    /// One occurrence found by an IListSearcher.
    /// </summary>
    public class ListSearchResult
    {
    }
}
