/*
 * Maintains a tree of dictionaries that maps integer keys to objects. A node holds either a flat
 * array of alternating keys and values under afid, or a kids array of child nodes whose limit
 * arrays give the inclusive key range each covers. Adding, removing and collecting start at afic
 * and descend into every kid whose limits contain the key. Lookup treats each key as the start of
 * a run that lasts until the next key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal class RangeMap : ResolverBase
{
	internal RangeMap()
	{
		// Both constructors assign afid, the key under which nodes hold their flat arrays.
		this.afid = StringDecryptor.DecryptString("", 62189);
	}

	internal RangeMap(PdfDictionary dictionary)
		: base(dictionary)
	{
		afid = StringDecryptor.DecryptString("", 60820);
	}

	public void AddMapping(PdfObject key, PdfObject value)
	{
		this.AddMappingTo(this.afic, key, value);
	}

	internal void Remove(PdfObject key)
	{
		this.RemoveFrom(this.afic, key);
	}

	internal void CollectRanges(List<PageLabel> ranges)
	{
		this.CollectRangesFrom(this.afic, ranges);
	}

	protected override bool IsMatch(PdfArray limits, object key)
	{
		if (!(key is PdfNumber))
		{
			throw new ArgumentException(StringDecryptor.DecryptString("", 63496));
		}
		// Both bounds are inclusive, so limits [5,10] match 5 and 10 but not 11. A missing or
		// non-number bound never matches, and a non-number key throws.
		int num = (int)((PdfNumber)key).GetValue();
		PdfNumber lower = limits[0] as PdfNumber;
		PdfNumber upper = limits[1] as PdfNumber;
		if (lower != null && upper != null)
		{
			int num2 = ((int)lower.GetValue()).CompareTo(num);
			int num3 = ((int)upper.GetValue()).CompareTo(num);
			return num2 <= 0 && num3 >= 0;
		}
		return false;
	}

	protected override PdfObject ResolveTarget(PdfArray nums, object key)
	{
		if (nums == null)
		{
			return null;
		}
		// Here the key must be a boxed int, unlike IsMatch, which takes a PdfNumber.
		int num = (int)key;
		int i = 0;
		while (i < nums.atya)
		{
			PdfNumber number = nums[i] as PdfNumber;
			if (i + 2 < nums.atya)
			{
				PdfNumber number2 = nums[i + 2] as PdfNumber;
				// A pair matches when its key is at most num and the next pair's key is above num,
				// and the last pair catches every num from its key upward. For [0,a,5,b], 3 gives
				// a, 7 gives b and -1 gives null.
				if (number != null && number2 != null && (int)number.GetValue() <= num && num < (int)number2.GetValue())
				{
					return nums[i + 1];
				}
			}
			else if (number != null && (int)number.GetValue() <= num)
			{
				return nums[i + 1];
			}
			i += 2;
		}
		return null;
	}

	private void CollectRangesFrom(PdfDictionary node, List<PageLabel> ranges)
	{
		PdfArray nums = node[afid] as PdfArray;
		if (nums != null)
		{
			for (int i = 0; i < nums.atya; i += 2)
			{
				int num = (int)(nums[i] as PdfNumber).GetValue();
				PdfDictionary dictionary = nums[i + 1] as PdfDictionary;
				// Every pair at this node is collected before recursing into kids, so a node
				// holding both arrays contributes both.
				ranges.Add(new PageLabel(num, dictionary));
			}
		}
		PdfArray kids = node[StringDecryptor.DecryptString("", 59829)] as PdfArray;
		if (kids == null)
		{
			return;
		}
		for (int i = 0; i < kids.atya; i++)
		{
			if (kids[i] is PdfDictionary)
			{
				this.CollectRangesFrom(kids[i] as PdfDictionary, ranges);
			}
		}
	}

	private void AddMappingTo(PdfDictionary node, PdfObject key, PdfObject value)
	{
		PdfArray nums = node[afid] as PdfArray;
		if (nums != null)
		{
			this.InsertMapping(nums, key, value);
			return;
		}
		PdfArray kids = node[StringDecryptor.DecryptString("", 59979)] as PdfArray;
		if (kids != null)
		{
			AddMappingToKids(kids, key, value);
			return;
		}
		// A node with neither array gets a new one holding just this pair.
		CreateMappings(node, key, value);
	}

	private void CreateMappings(PdfDictionary node, PdfObject key, PdfObject value)
	{
		PdfArray nums = new PdfArray();
		nums.Add(key);
		nums.Add(value);
		node.Set(afid, nums);
	}

	private void InsertMapping(PdfArray nums, PdfObject key, PdfObject value)
	{
		if (nums == null)
		{
			return;
		}
		int num = (int)(key as PdfNumber).GetValue();
		int i = 0;
		while (i < nums.atya)
		{
			PdfNumber number = nums[i] as PdfNumber;
			if (i + 2 < nums.atya)
			{
				PdfNumber number2 = nums[i + 2] as PdfNumber;
				// When num lies between this key and the next, the pair is written at positions
				// i+2 and i+3, so adding 3 to [0,a,5,b] acts at 2 and 3.
				if (number != null && number2 != null && (int)number.GetValue() <= num && num < (int)number2.GetValue())
				{
					nums.amtl(i + 2, key);
					nums.amtl(i + 3, value);
					return;
				}
			}
			else
			{
				// At the last pair, a num at or above its key is appended, so adding 7 gives
				// [0,a,5,b,7,c]; otherwise the pair is written at positions i and i+1.
				if (number != null && !((int)number.GetValue() > num))
				{
					nums.Add(key);
					nums.Add(value);
					return;
				}
				nums.amtl(i, key);
				nums.amtl(i + 1, value);
				return;
			}
			i += 2;
		}
	}

	private void AddMappingToKids(PdfArray kids, PdfObject key, PdfObject value)
	{
		for (int i = 0; i < kids.atya; i++)
		{
			PdfDictionary kid = kids[i] as PdfDictionary;
			if (kid != null)
			{
				PdfArray limits = kid[StringDecryptor.DecryptString("", 61086)] as PdfArray;
				// Every kid whose limits include the key receives the pair, and if none matches,
				// nothing changes.
				if (limits != null && IsMatch(limits, key))
				{
					this.AddMappingTo(kid, key, value);
				}
			}
		}
	}

	private void RemoveFrom(PdfDictionary node, PdfObject key)
	{
		PdfArray nums = node[afid] as PdfArray;
		if (nums != null)
		{
			RemoveMapping(nums, key);
			return;
		}
		PdfArray kids = node[StringDecryptor.DecryptString("", 61260)] as PdfArray;
		if (kids != null)
		{
			RemoveFromKids(kids, key);
		}
	}

	private void RemoveMapping(PdfArray nums, PdfObject key)
	{
		if (nums == null)
		{
			return;
		}
		int num = (int)(key as PdfNumber).GetValue();
		int i = 0;
		while (i < nums.atya)
		{
			PdfNumber number = nums[i] as PdfNumber;
			// Only the first pair whose truncated key equals num is removed.
			if (number != null && (int)number.GetValue() == num)
			{
				nums.amtk(i + 1);
				nums.amtk(i);
				return;
			}
			i += 2;
		}
	}

	private void RemoveFromKids(PdfArray kids, PdfObject key)
	{
		for (int i = 0; i < kids.atya; i++)
		{
			PdfDictionary kid = kids[i] as PdfDictionary;
			if (kid != null)
			{
				PdfArray limits = kid[StringDecryptor.DecryptString("", 62509)] as PdfArray;
				// Descends into each kid whose limits hold the key, the same way AddMappingToKids
				// does.
				if (limits != null && IsMatch(limits, key))
				{
					RemoveFrom(kid, key);
				}
			}
		}
	}
}
