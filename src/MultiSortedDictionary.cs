/*
 * Maps each key to a list of values, with keys kept in order by the default or a supplied
 * comparer. Add appends to the key's list and creates it on first use, and the indexer hands out
 * that same list, not a copy.
 */
using System.Collections.Generic;

public class MultiSortedDictionary<TKey, TValue>
{
    private SortedDictionary<TKey, List<TValue>> dic;

    public MultiSortedDictionary()
    {
        dic = new SortedDictionary<TKey, List<TValue>>();
    }

    public MultiSortedDictionary(IComparer<TKey> comparer)
    {
        dic = new SortedDictionary<TKey, List<TValue>>(comparer);
    }

    public void Add(TKey key, TValue value)
    {
        List<TValue> list;
        if (dic.TryGetValue(key, out list))
        {
            list.Add(value);
        }
        else
        {
            list = new List<TValue>();
            list.Add(value);
            dic.Add(key, list);
        }
    }

    public IEnumerable<TKey> Keys
    {
        get { return dic.Keys; }
    }

    public List<TValue> this[TKey key]
    {
        get
        {
            List<TValue> v;
            if (dic.TryGetValue(key, out v))
            {
                return v;
            }
            // A missing key gets a fresh list that is not stored, so adding to it never reaches
            // the dictionary.
            return new List<TValue>();
        }
    }
    public void Clear(){
        if(dic==null){
            return;
        }
        System.Collections.Generic.SortedDictionary<TKey, List<TValue>>.KeyCollection.Enumerator keys = dic.Keys.GetEnumerator();
        while(keys.MoveNext()){
            List<TValue> list = dic[keys.Current];
            // Lists are emptied before the map is cleared, so any list a caller got from the
            // indexer is emptied too.
            list.Clear();
        }
        
        dic.Clear();
    }
}
