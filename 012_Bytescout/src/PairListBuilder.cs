/*
 * Accumulates WordPair items in order and can return them as a typed WordPair array, which is a
 * new copy on each call.
 */
using System.Collections;

internal class PairListBuilder
{
	ArrayList pairs = new ArrayList();

	public PairListBuilder()
	{
	}

	public WordPair this[int index]
	{
		get
		{
            return (WordPair)pairs[index];
		}
		set
		{
            pairs[index] = value;
		}
    }

    public int Count
	{
		get
		{
            return pairs.Count;
        }
    }

	public void Add(WordPair pair)
    {
        pairs.Add(pair);
	}

	public void Clear()
	{
        pairs.Clear();
	}
	
	public WordPair[] ToArray()
	{
        return (WordPair[])pairs.ToArray(typeof(WordPair));
    }
}
