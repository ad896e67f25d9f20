/*
 * Holds a named block layout: a string, one int exposed as EccCodewordsPerBlock, and one or two
 * BlockGroup entries, each pairing an error-correction level with two counts. The constructors
 * differ only in how many groups they add and which arguments feed each count. GetGroup returns
 * the entries in the order they were added.
 */
using System.Collections;

/// <summary>
/// The constructor stores its second argument in BlockCount and its third in DataPerBlock.
/// </summary>
struct BlockGroup
{
	public BlockGroup(QrEcLevel ECLevel, int NumDataCodewords, int NumBlocks)
	{
		this.Level = ECLevel;
		this.BlockCount = NumDataCodewords;
		this.DataPerBlock = NumBlocks;
	}

	public QrEcLevel Level;
	public int BlockCount;
	public int DataPerBlock;
}

class EncodingRule
{
	string name;
	int eccCodewordsPerBlock;
	/// <summary>
	/// ArrayList holds the BlockGroup structs boxed.
	/// </summary>
	ArrayList groups = new ArrayList();

	public EncodingRule(string id, int totalCodewords, QrEcLevel ECLevel, int NumDataCodewords)
	{
		this.name = id;
		this.eccCodewordsPerBlock = totalCodewords;
		// With no separate block count, NumDataCodewords fills both BlockGroup counts.
		this.groups.Add(new BlockGroup(ECLevel, NumDataCodewords, NumDataCodewords));
	}

	public EncodingRule(string id, int totalCodewords, QrEcLevel ECLevel, int NumDataCodewords, int NumBlocks)
	{
		this.name = id;
		this.eccCodewordsPerBlock = totalCodewords;
		this.groups.Add(new BlockGroup(ECLevel, NumDataCodewords, NumBlocks));
	}

	public EncodingRule(string id, int totalCodewords, QrEcLevel ECLevelA, int numDataCodewordsA, QrEcLevel ECLevelB, int numDataCodewordsB, int numBlocksB)
	{
		this.name = id;
		this.eccCodewordsPerBlock = totalCodewords;
		this.groups.Add(new BlockGroup(ECLevelA, numDataCodewordsA, numDataCodewordsA));
		this.groups.Add(new BlockGroup(ECLevelB, numDataCodewordsB, numBlocksB));
	}

	public string Name
	{
		get
		{
			return name;
		}
	}

	public int EccCodewordsPerBlock
	{
		get
		{
			return eccCodewordsPerBlock;
		}
	}

	public int GroupCount
	{
		get
		{
			return groups.Count;
		}
	}

	/// <summary>
	/// Unboxing returns a copy, so changing its fields leaves the stored group untouched; index
	/// must be below GroupCount or ArrayList throws.
	/// </summary>
	public BlockGroup GetGroup(int index)
	{
		return (BlockGroup)groups[index];
	}
}
