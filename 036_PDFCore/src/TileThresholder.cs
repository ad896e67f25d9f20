/*
 * Binarizes a grayscale source into bit rows the first time any row is requested, marking pixels
 * darker than a local threshold. ComputeTileThresholds gives each 8×8 tile a threshold from its
 * contrast and mean. ApplySmoothedThresholds replaces that threshold with a 5×5 tile average,
 * blended with a 6×6-tile block mean on large images, and BinarizeTile writes the bits. GetColumn
 * builds column bit rows from those rows and caches them until ClearColumns drops them.
 */
using System;

internal class TileThresholder : ImageTileBase
{
	private ImageSource2 source;

	private const int TileSize = 8;

	private const int BlockSize = 6;

	private BitRow[] rows;

	private BitRow[] columns;

	public TileThresholder(ImageSource2 image, int size)
	{
		source = image;
	}

	public BitRow GetTile(int row)
	{
		// The first call allocates and fills every row, so asking for any single row binarizes the
		// whole image.
		if (rows == null)
		{
			rows = new BitRow[source.bmtg];
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i] = new BitRow(source.bmtf);
			}
			ComputeThresholds();
		}
		return rows[row];
	}

	public BitRow GetColumn(int column)
	{
		if (columns == null)
		{
			columns = new BitRow[source.bmtf];
		}
		// A column is copied bit by bit from every row, so building one also forces row
		// binarization.
		if (columns[column] == null)
		{
			columns[column] = new BitRow(source.bmtg);
			for (int i = 0; i < columns[column].bmuk; i++)
			{
				columns[column][i] = GetTile(i)[column];
			}
		}
		return columns[column];
	}

	public void ClearColumns()
	{
		object[] array = columns;
		if (array == null)
		{
			return;
		}
		lock (array)
		{
			for (int i = 0; i < source.bmtf; i++)
			{
				columns[i] = null;
			}
		}
	}

	private void ComputeThresholds()
	{
		int width = source.bmtf;
		int height = source.bmtg;
		// Tile counts round up, so a width of 20 pixels gives 3 tiles across.
		int tilesX = width / 8;
		if (width % 8 != 0)
		{
			tilesX++;
		}
		int tilesY = height / 8;
		if (height % 8 != 0)
		{
			tilesY++;
		}
		int[][] thresholds = ComputeTileThresholds(tilesX, tilesY);
		ApplySmoothedThresholds(tilesX, tilesY, thresholds);
	}

	private int[][] ComputeTileThresholds(int tilesX, int tilesY)
	{
		int width = source.bmtf;
		int height = source.bmtg;
		int[][] thresholds = new int[tilesY][];
		for (int i = 0; i < thresholds.Length; i++)
		{
			thresholds[i] = new int[tilesX];
		}
		for (int j = 0; j < tilesY; j++)
		{
			int top = j * 8;
			// The last tile is moved back to end at the image edge and overlaps its neighbour,
			// which needs the image to be at least 8 pixels in each direction.
			if (top + 8 >= height)
			{
				top = height - 8;
			}
			for (int k = 0; k < tilesX; k++)
			{
				int left = k * 8;
				if (left + 8 >= width)
				{
					left = width - 8;
				}
				int sum = 0;
				int min = 255;
				int max = 0;
				for (int l = 0; l < 8; l++)
				{
					byte[] line = source.azrf(top + l);
					for (int m = 0; m < 8; m++)
					{
						int value = line[left + m] & 0xFF;
						sum += value;
						min = ((value >= min) ? min : value);
						max = ((value > max) ? value : max);
					}
				}
				// Low-contrast tiles, with a spread of at most 24, take their threshold from their
				// extremes. For example, min 210 and max 230 give 210 / 2 - 1 = 104. Other tiles
				// use the mean of their 64 pixels.
				thresholds[j][k] = ((max - min <= 24) ? ((max < 50) ? (max * 2 + 1) : ((min <= 200) ? (min >> 1) : (min / 2 - 1))) : (sum >> 6));
			}
		}
		return thresholds;
	}

	private void ApplySmoothedThresholds(int tilesX, int tilesY, int[][] tileThresholds)
	{
		int width = source.bmtf;
		int height = source.bmtg;
		int[,] averages = new int[tilesY, tilesX];
		int[,] blocks = new int[tilesY / 6 + 1, tilesX / 6 + 1];
		for (int i = 0; i < tilesY; i++)
		{
			for (int j = 0; j < tilesX; j++)
			{
				// The centre of the 5×5 window is clamped to stay 2 tiles inside each edge, so
				// border tiles reuse an inner neighbourhood.
				int centerX = ((j > 1) ? j : 2);
				centerX = ((centerX >= tilesX - 2) ? (tilesX - 3) : centerX);
				int centerY = ((i > 1) ? i : 2);
				centerY = ((centerY >= tilesY - 2) ? (tilesY - 3) : centerY);
				int sum = 0;
				for (int k = -2; k <= 2; k++)
				{
					if (centerY + k >= 0 && centerX - 2 >= 0)
					{
						int[] line = tileThresholds[centerY + k];
						sum += line[centerX - 2];
						sum += line[centerX - 1];
						sum += line[centerX];
						sum += line[centerX + 1];
						sum += line[centerX + 2];
					}
				}
				int average = sum / 25;
				averages[i, j] = average;
			}
		}
		int blocksY = tilesY / 6;
		int blocksX = tilesX / 6;
		// Block blending needs more than 2 blocks of 6 tiles each way, which means at least 18
		// tiles (144 pixels) across and down.
		bool useBlocks = blocksY > 2 && blocksX > 2;
		if (useBlocks)
		{
			for (int l = 0; l < tilesY; l++)
			{
				for (int m = 0; m < tilesX; m++)
				{
					int value = averages[l, m];
					int blockX = m / 6;
					int blockY = l / 6;
					blocks[blockY, blockX] += value;
				}
			}
			for (int n = 0; n < tilesY / 6 + 1; n++)
			{
				for (int column = 0; column < tilesX / 6 + 1; column++)
				{
					// Each block total is divided by 36 even when a block at the right or bottom
					// edge holds fewer tiles.
					blocks[n, column] = blocks[n, column] / 6 / 6;
				}
			}
		}
		for (int tileY = 0; tileY < tilesY; tileY++)
		{
			int top = tileY * 8;
			if (top + 8 >= height)
			{
				top = height - 8;
			}
			for (int tileX = 0; tileX < tilesX; tileX++)
			{
				int left = tileX * 8;
				if (left + 8 >= width)
				{
					left = width - 8;
				}
				int threshold = averages[tileY, tileX];
				if (useBlocks)
				{
					int blockX = tileX / 6;
					int blockY = tileY / 6;
					float blockThreshold = blocks[blockY, blockX];
					// For example, a tile average of 100 and a block mean of 105 give 102.5, which
					// rounds to 103.
					threshold = (int)Math.Round((float)(threshold + blockThreshold) / 2f, 0, MidpointRounding.AwayFromZero);
				}
				BinarizeTile(top, left, threshold);
			}
		}
	}

	private void BinarizeTile(int top, int left, int threshold)
	{
		for (int i = 0; i < 8; i++)
		{
			byte[] line = source.azrf(top + i);
			BitRow bitRow = rows[top + i];
			for (int j = 0; j < 8; j++)
			{
				int value = line[left + j] & 0xFF;
				// A set bit marks a pixel strictly darker than the threshold.
				bitRow[left + j] = value < threshold;
			}
		}
	}
}
