/*
 * Generic contract that gives a searcher a list, then returns the matches for one value as
 * ListSearchResult entries.
 */
using RalraRia.Search.List;
using System.Collections.Generic;

namespace RalraRia.Search
{
    public interface IListSearcher<T>
    {
        void SetList(List<T> list);
        ListSearchResult[] FindAllInstances(T val);
    }
}
