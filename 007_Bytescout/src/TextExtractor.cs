/*
 * Turns a PDF page content stream into plain text laid out roughly as it appears on the page.
 * ExtractText runs WalkContent, which replays the stream's text and state operators while tracking
 * the current transformation matrix (CTM), the text matrix and a GraphicsState, and it recurses
 * into form XObjects. Each shown string becomes a TextElement with a position, an extent, a height
 * and a font through the Add* helpers. BuildText then sorts the elements top to bottom and left to
 * right with TextFragmentComparer, and rebuilds lines, padding with spaces to match horizontal
 * positions from an estimated character width. Matrices are six floats [a b c d e f], and a
 * separate render matrix caches the text matrix times the CTM.
 */
using Bytescout.PDF;
using System;
using System.Text;
using System.Drawing;
using System.Collections.Generic;

internal class TextExtractor
{
	/// <summary>
	/// Starts from the identity CTM, so positions come out in the stream's default user space.
	/// Returns an empty string when no text was shown with a font set.
	/// </summary>
	public static string ExtractText(IChainNode contents, AcroFormState resources)
	{
		List<TextElement> elements = new List<TextElement>();
		WalkContent(elements, new float[] { 1f, 0f, 0f, 1f, 0f, 0f }, contents, resources);
		return BuildText(elements);
	}

	/// <summary>
	/// Public entry that begins with no active forms. It lets a caller collect elements from
	/// several streams into one list before calling BuildText.
	/// </summary>
	public static void WalkContent(List<TextElement> elements, float[] matrix, IChainNode contents, AcroFormState resources)
	{
		WalkContent(elements, matrix, contents, resources, new HashSet<PdfStream>());
	}

	/// <summary>
	/// Replays one content stream. ctm starts as a copy, so the passed matrix is only read.
	/// renderMatrix caches textMatrix × ctm and must be recomputed after every change to either
	/// one, because every Add* helper reads its position and scale from it. activeForms holds the
	/// forms being walked on the current call path.
	/// </summary>
	private static void WalkContent(List<TextElement> elements, float[] matrix, IChainNode contents, AcroFormState resources, HashSet<PdfStream> activeForms)
	{
		PdfContentParser parser = new PdfContentParser(contents);
		parser.SetMode(PdfContentParser.ParseMode.Text);
		Stack<float[]> ctmStack = new Stack<float[]>();
		Stack<float[]> textMatrixStack = new Stack<float[]>();
		Stack<GraphicsState> stateStack = new Stack<GraphicsState>();
		float[] ctm = new float[]
		{
			matrix[0],
			matrix[1],
			matrix[2],
			matrix[3],
			matrix[4],
			matrix[5]
		};
		float[] textMatrix = new float[]
		{
			1f,
			0f,
			0f,
			1f,
			0f,
			0f
		};
		GraphicsState state = new GraphicsState();
		float[] renderMatrix = new float[]
		{
			1f,
			0f,
			0f,
			1f,
			0f,
			0f
		};
		Multiply(textMatrix, ctm, ref renderMatrix);
		// index numbers new elements in creation order and breaks ties in TextFragmentComparer.
		// continued is set after a show operator and cleared by every positioning operator. While
		// it is set, further show operators with no repositioning join the last element instead of
		// starting a new one.
		int index = 0;
		bool continued = false;
		IStreamedObject op;
		while ((op = parser.ReadContent()) != null)
		{
			switch (op.Type)
			{
				case ObjectKind.ConcatMatrix:
					{
						ConcatMatrix(ref ctm, (CurveToOperator)op);
						Multiply(textMatrix, ctm, ref renderMatrix);
						break;
					}
				case ObjectKind.SaveState:
					{
						// Copies are pushed because SetMatrix, MoveText and the others change the
						// arrays in place. Pushing the live arrays would let those later edits
						// alter the saved state.
						textMatrixStack.Push(new float[]
						{
							textMatrix[0],
							textMatrix[1],
							textMatrix[2],
							textMatrix[3],
							textMatrix[4],
							textMatrix[5]
						});
						ctmStack.Push(new float[]
						{
							ctm[0],
							ctm[1],
							ctm[2],
							ctm[3],
							ctm[4],
							ctm[5]
						});
						stateStack.Push(new GraphicsState(state));
						break;
					}
				case ObjectKind.RestoreState:
					{
						// A restore with nothing saved is ignored rather than failing on Pop. The
						// three stacks are always pushed together, so checking one of them is
						// enough.
						if (textMatrixStack.Count != 0)
						{
							textMatrix = textMatrixStack.Pop();
							ctm = ctmStack.Pop();
							state = stateStack.Pop();
							Multiply(textMatrix, ctm, ref renderMatrix);
						}
						break;
					}
				case ObjectKind.XObject:
					{
						PdfStream form = resources.GetResource(((XObjectOperator)op).Name, ScaleLevel.XObject) as PdfStream;
						// Forms already on the current call path are skipped. This stops a form
						// that draws itself, directly or through other forms, from recursing
						// without end.
						if (form != null && !activeForms.Contains(form))
						{
							PdfName2 subtype = form.Dictionary[StringLookup.agku("Subtype", 62575)] as PdfName2;
							if (subtype != null)
							{
								if (subtype.GetValue() == StringLookup.agku("Form", 59458))
								{
									form.ApplyFilters();
									float[] formMatrix = new float[]
									{
										1f,
										0f,
										0f,
										1f,
										0f,
										0f
									};
									// The form matrix defaults to identity. At most six entries
									// are read, and a non-number entry keeps its identity value.
									PdfArray matrixArray = form.Dictionary[StringLookup.agku("Matrix", 60500)] as PdfArray;
									if (matrixArray != null)
									{
										for (int i = 0; i < matrixArray.Count && i < 6; i++)
										{
											PdfNumber number = matrixArray[i] as PdfNumber;
											if (number != null)
											{
												formMatrix[i] = (float)number.GetValue();
											}
										}
									}
									// Gives the form's starting CTM as formMatrix × ctm. The clone
									// is required because Multiply overwrites result entries while
									// still reading left. Passing formMatrix as both would mix
									// overwritten values into later entries.
									Multiply((float[])formMatrix.Clone(), ctm, ref formMatrix);
									activeForms.Add(form);
									try
									{
										// The nested walk uses the form's own resources and
										// appends to the same list. It keeps its own index counter
										// starting at zero.
										WalkContent(elements, formMatrix, form, new AcroFormState(form.Dictionary[StringLookup.agku("Resources", 59804)] as PdfDictionary2, false), activeForms);
									}
									finally
									{
										// Removed in finally so the same form can be drawn again
										// later in this stream, and so an exception does not leave
										// it marked as active.
										activeForms.Remove(form);
									}
								}
							}
						}
						break;
					}
				case ObjectKind.BeginText:
					{
						// Beginning or ending a text object resets the text matrix to identity and
						// stops run joining.
						continued = false;
						ResetMatrix(ref textMatrix);
						Multiply(textMatrix, ctm, ref renderMatrix);
						break;
					}
				case ObjectKind.EndText:
					{
						continued = false;
						ResetMatrix(ref textMatrix);
						Multiply(textMatrix, ctm, ref renderMatrix);
						break;
					}
				case ObjectKind.SetTextMatrix:
					{
						continued = false;
						SetMatrix(ref textMatrix, (SixValueSegment)op);
						Multiply(textMatrix, ctm, ref renderMatrix);
						break;
					}
				case ObjectKind.MoveText:
					{
						continued = false;
						MoveText(ref textMatrix, (RadiusPairSegment)op);
						Multiply(textMatrix, ctm, ref renderMatrix);
						break;
					}
				case ObjectKind.NextLine:
					{
						continued = false;
						MoveToNextLine(ref textMatrix, state.Leading);
						Multiply(textMatrix, ctm, ref renderMatrix);
						break;
					}
				case ObjectKind.MoveTextSetLeading:
					{
						continued = false;
						// Leading is the negated vertical offset. For example, an offset of (0,
						// -14) sets leading to 14 and then moves down 14 units.
						state.Leading = -((OffsetPairSegment)op).Oy;
						MoveText(ref textMatrix, (OffsetPairSegment)op);
						Multiply(textMatrix, ctm, ref renderMatrix);
						break;
					}
				case ObjectKind.SetFont:
					{
						SetFont(ref state, resources, (LabelWeightSegment)op);
						break;
					}
				case ObjectKind.SetLeading:
					{
						state.Leading = ((SweepSegment)op).Sweep;
						break;
					}
				case ObjectKind.SetRise:
					{
						state.Rise = ((SizeSegment)op).Size;
						break;
					}
				case ObjectKind.SetWordSpacing:
					{
						state.WordSpacing = ((ScaleSegment)op).Scale;
						break;
					}
				case ObjectKind.SetCharSpacing:
					{
						state.CharSpacing = ((RadiusSegment)op).Radius;
						break;
					}
				case ObjectKind.SetHorizontalScale:
					{
						state.HorizontalScale = ((AngleSegment)op).Angle;
						break;
					}
				case ObjectKind.ShowText:
					{
						// Text shown before any font is selected is dropped, since its width and
						// height come from the font.
						if (state.Font != null)
						{
							// AddText either adds a new element and bumps index through ref, or
							// appends to the last element when continued is set.
							AddText(elements, renderMatrix, ref index, state, continued, (BlockSegment)op);
							continued = true;
						}
						break;
					}
				case ObjectKind.ShowTextArray:
					{
						if (state.Font != null)
						{
							AddTextArray(elements, renderMatrix, ref index, state, continued, (ItemsSegment)op);
							continued = true;
						}
						break;
					}
				case ObjectKind.NextLineShowText:
					{
						if (state.Font != null)
						{
							MoveToNextLine(ref textMatrix, state.Leading);
							Multiply(textMatrix, ctm, ref renderMatrix);
							// Next-line variants always start a new element at the moved position,
							// so index is bumped here rather than inside the helper.
							AddNextLineText(elements, renderMatrix, index, state, (InnerBlockSegment)op);
							index++;
							continued = true;
						}
						break;
					}
				case ObjectKind.NextLineShowTextSpacing:
					{
						if (state.Font != null)
						{
							// This operator also stores both spacings in the state, so they
							// persist for later text.
							state.CharSpacing = ((TargetSegment)op).Trail;
							state.WordSpacing = ((TargetSegment)op).Lead;
							MoveToNextLine(ref textMatrix, state.Leading);
							Multiply(textMatrix, ctm, ref renderMatrix);
							AddNextLineTextWithSpacing(elements, renderMatrix, index, state, (TargetSegment)op);
							index++;
							continued = true;
						}
						break;
					}
				case ObjectKind.SetRenderMode:
					{
						break;
					}
				default:
					{
						break;
					}
			}
		}
	}

	/// <summary>
	/// Sorts the passed list in place, then rebuilds the text. The first pass sums the extents
	/// (Scale) and character counts to get an average character width, and finds the leftmost X and
	/// the topmost Y. Padding targets column Round((X − minX) / charWidth); for example, X 100,
	/// minX 20 and charWidth 8 give column 10.
	/// </summary>
	public static string BuildText(List<TextElement> elements)
	{
		if (elements.Count == 0)
		{
			return "";
		}
		StringBuilder result = new StringBuilder();
		elements.Sort(new TextFragmentComparer());
		float charWidth = 0f;
		float averageSize = 0f;
		int charCount = 0;
		float minX = elements[0].Location.X;
		float maxY = elements[0].Location.Y;
		for (int i = 0; i < elements.Count; i++)
		{
			charWidth += elements[i].Scale;
			charCount += elements[i].Text.Length;
			averageSize += elements[i].Size;
			if (elements[i].Location.X < minX)
			{
				minX = elements[i].Location.X;
			}
			if (maxY < elements[i].Location.Y)
			{
				maxY = elements[i].Location.Y;
			}
		}
		charWidth /= charCount;
		// Refines charWidth from neighbours on one line where the next element starts after the
		// current one's measured end but before its estimated end. For example, "abc" at X 0 with
		// extent 12 and charWidth 5, followed by an element at X 13, gives 13 / 3 ≈ 4.33. Each
		// update carries into later checks.
		for (int i = 0; i < elements.Count - 1; i++)
		{
			if (elements[i].Location.X + elements[i].Scale < elements[i + 1].Location.X && elements[i].Scale < elements[i].Text.Length * charWidth && IsOnSameLine(elements[i], elements[i + 1]) && elements[i + 1].Location.X < elements[i].Location.X + elements[i].Text.Length * charWidth && Math.Abs(elements[i + 1].Location.X - elements[i].Location.X) != 0f)
			{
				charWidth = Math.Abs(elements[i + 1].Location.X - elements[i].Location.X) / elements[i].Text.Length;
			}
		}
		averageSize /= elements.Count;
		float lastY = maxY;
		int spaces = 0;
		int column = 0;
		// Indents the first element by its distance from minX. column counts the characters
		// emitted on the current line, padding included.
		if (elements[0].Location.X - minX > 0f)
		{
			spaces = Round((elements[0].Location.X - minX) / charWidth);
		}
		result.Append(' ', spaces);
		float lastSize = elements[0].Size;
		result.Append(elements[0].Text);
		column += elements[0].Text.Length + spaces;
		FontBackend lastFont = elements[0].Font;
		for (int i = 1; i < elements.Count; i++)
		{
			// On exactly the same baseline, padding goes between runs. With the same font object,
			// a count above 2 is replaced by column alignment against minX so that wide gaps line
			// up. With a different font, the count is used as it is.
			if (lastY == elements[i].Location.Y)
			{
				if (ReferenceEquals(lastFont, elements[i].Font))
				{
					spaces = GetSpaceCount(elements, i, charWidth, minX, column);
					if (spaces < 0)
					{
						spaces = 0;
					}
					if (spaces > 2)
					{
						spaces = Round((elements[i].Location.X - minX) / charWidth) - column;
					}
					if (spaces < 0)
					{
						spaces = 0;
					}
					result.Append(' ', spaces);
				}
				else
				{
					spaces = GetSpaceCount(elements, i, charWidth, minX, column);
					if (spaces < 0)
					{
						spaces = 0;
					}
					result.Append(' ', spaces);
				}
			}
			else if (elements[i].Location.X < elements[i - 1].Location.X)
			{
				// A different baseline where the element starts left of the previous one means a
				// new line. A vertical jump over twice the average font size first adds a blank
				// line; for example, an average of 10 with a jump of 25 does.
				if (Math.Abs(lastY - elements[i].Location.Y) > averageSize * 2f)
				{
					result.Append('\n');
				}
				result.Append('\n');
				column = 0;
				spaces = Round((elements[i].Location.X - minX) / charWidth) - column;
				if (spaces < 0)
				{
					spaces = 0;
				}
				result.Append(' ', spaces);
			}
			else if (lastY - lastSize / 2f < elements[i].Location.Y)
			{
				// Reached when the element lies to the right and its baseline dropped less than
				// half the previous font size, or rose. Such runs are kept on the current line.
				if (ReferenceEquals(lastFont, elements[i].Font))
				{
					spaces = GetSpaceCount(elements, i, charWidth, minX, column);
					if (spaces < 0)
					{
						spaces = 0;
					}
					if (spaces > 2)
					{
						spaces = Round((elements[i].Location.X - minX) / charWidth) - column;
					}
					if (spaces < 0)
					{
						spaces = 0;
					}
					result.Append(' ', spaces);
				}
				else
				{
					spaces = GetSpaceCount(elements, i, charWidth, minX, column);
					if (spaces < 0)
					{
						spaces = 0;
					}
					result.Append(' ', spaces);
				}
			}
			else
			{
				// Otherwise the baseline dropped by at least half the previous size. A new line
				// starts, possibly after a blank line, and is padded to its column.
				if (Math.Abs(lastY - elements[i].Location.Y) > averageSize * 2f)
				{
					result.Append('\n');
				}
				result.Append('\n');
				column = 0;
				spaces = Round((elements[i].Location.X - minX) / charWidth) - column;
				if (spaces < 0)
				{
					spaces = 0;
				}
				result.Append(' ', spaces);
			}
			result.Append(elements[i].Text);
			// column grows by the padding and the text, so later column alignment subtracts what
			// is already on the line.
			column += elements[i].Text.Length + spaces;
			lastY = elements[i].Location.Y;
			lastSize = elements[i].Size;
			lastFont = elements[i].Font;
		}
		return result.ToString();
	}

	/// <summary>
	/// When the two neighbours have equal Width and Height, the gap from the previous element's end
	/// (X plus Scale) to this start becomes Round(gap × 1000 / (Width × 200 × Height)) spaces.
	/// Results above 1 are redone as gap / charWidth; for example, a gap of 10 with charWidth 4
	/// gives 3. Otherwise the element is aligned to its absolute column minus the columns already
	/// used. Callers clamp negative results to 0.
	/// </summary>
	private static int GetSpaceCount(List<TextElement> elements, int index, float charWidth, float minX, int column)
	{
		if (elements[index - 1].Width == elements[index].Width && elements[index - 1].Height == elements[index].Height)
		{
			float height = elements[index].Height;
			float gap = -elements[index - 1].Scale + elements[index].Location.X - elements[index - 1].Location.X;
			int count = Round(gap * 1000f / (elements[index].Width * 200f * height));
			if (count > 1)
			{
				count = Round(gap / charWidth);
			}
			return count;
		}
		return Round((elements[index].Location.X - minX) / charWidth) - column;
	}

	/// <summary>
	/// Adds 0.5 and truncates toward zero, so 2.5 gives 3, -0.7 gives 0 and -1.6 gives -1.
	/// </summary>
	private static int Round(float value)
	{
		return (int)(value + 0.5f);
	}

	/// <summary>
	/// Returns the text origin in the text's own reading frame. When the matrix is mostly a half
	/// turn (a and d negative), both coordinates are negated. When it is mostly a quarter turn, the
	/// axes are swapped so that X grows along the reading direction. For example, [0 1 -1 0 e f]
	/// has the larger off-diagonal and a negative c, so it yields (f, −e).
	/// </summary>
	private static PointF GetLocation(float[] matrix)
	{
		float diagonal = Math.Abs(matrix[0]) + Math.Abs(matrix[3]);
		float offDiagonal = Math.Abs(matrix[1]) + Math.Abs(matrix[2]);
		if (diagonal > offDiagonal && matrix[0] < 0f && matrix[3] < 0f)
		{
			return new PointF(-matrix[4], -matrix[5]);
		}
		if (diagonal < offDiagonal && matrix[1] < 0f)
		{
			return new PointF(-matrix[5], matrix[4]);
		}
		if (diagonal < offDiagonal && matrix[2] < 0f)
		{
			return new PointF(matrix[5], -matrix[4]);
		}
		return new PointF(matrix[4], matrix[5]);
	}

	private static float GetEpsilon()
	{
		return 0.01f;
	}

	private static int MergeOverlapping(TextElement first, TextElement second)
	{
		if (first.Scale > second.Scale)
		{
			int position = (int)(Math.Abs(second.Location.X - first.Location.X) * first.Text.Length / first.Scale);
			int secondPosition = 0;
			if (Math.Abs(first.Location.X - second.Location.X) < GetEpsilon())
			{
				position = 0;
			}
			for (; position < first.Text.Length && secondPosition < second.Text.Length; position++, secondPosition++)
			{
				if (!IsWhitespace(second.Text[secondPosition]))
				{
					first.Text[position] = second.Text[secondPosition];
				}
			}
			for (; secondPosition < second.Text.Length; secondPosition++)
			{
				first.Text.Append(second.Text[secondPosition]);
			}
			if (second.Location.X + second.Scale > first.Location.X + first.Scale)
			{
				first.Scale += second.Location.X + second.Scale - (first.Location.X + first.Scale);
			}
			return 0;
		}
		if (first.Scale < second.Scale)
		{
			int position = (int)(Math.Abs(second.Location.X - first.Location.X) * first.Text.Length / first.Scale);
			int secondPosition = 0;
			if (Math.Abs(first.Location.X - second.Location.X) < GetEpsilon())
			{
				position = 0;
			}
			for (; position < first.Text.Length && secondPosition < second.Text.Length; position++, secondPosition++)
			{
				if (!IsWhitespace(first.Text[position]))
				{
					second.Text[secondPosition] = first.Text[position];
				}
			}
			position = (int)(Math.Abs(second.Location.X - first.Location.X) * first.Text.Length / first.Scale);
			for (int i = 0; i < position; i++)
			{
				second.Text.Insert(0, first.Text[i]);
			}
			second.Scale += second.Location.X - first.Location.X;
			return 1;
		}
		return (CountSpaces(first.Text.ToString()) < CountSpaces(second.Text.ToString())) ? 0 : 1;
	}

	private static bool IsWhitespace(char value)
	{
		char c = value;
		while (c != ' ')
		{
			if (value != '\t' && value != '\r')
			{
				return false;
			}
			break;
		}
		return true;
	}

	/// <summary>
	/// Elements count as one line when their baselines are equal, or when the second one is not to
	/// the left and lies less than half the first's size below it, or above it. For example, a
	/// first element at Y 100 with size 10 and a second at Y 96 are on one line, since 95 &lt; 96.
	/// </summary>
	private static bool IsOnSameLine(TextElement first, TextElement second)
	{
		PointF firstLocation = first.Location;
		PointF secondLocation = second.Location;
		if (firstLocation.Y != secondLocation.Y)
		{
			if (secondLocation.X < firstLocation.X)
			{
				return false;
			}
			if (firstLocation.Y - first.Size / 2f >= secondLocation.Y)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Builds one element from a text array. Strings add decoded text and their width with word and
	/// character spacing. Numbers are adjustments in thousandths of the font size, negated so that
	/// a negative number widens the gap. For example, -250 at size 12 gives an offset of 3; with a
	/// space width of 4 that is at least 2, so (int)(0.75 + 0.5) = 1 space is inserted. The last
	/// item's adjustment is ignored.
	/// </summary>
	private static void AddTextArray(List<TextElement> elements, float[] matrix, ref int index, GraphicsState state, bool append, ItemsSegment segment)
	{
		StringBuilder builder = new StringBuilder();
		float scale = GetScale(matrix);
		float height = state.Font.GetTextHeight(state.FontSize) * scale;
		float totalWidth = 0f;
		for (int i = 0; i < segment.Items.Length; i++)
		{
			if (segment.Items[i] is PdfString)
			{
				string text = state.Font.ToPlainText(segment.Items[i] as PdfString);
				float width = state.Font.MeasureWidth(segment.Items[i] as PdfString, state.FontSize);
				float wordSpacing = GetWordSpacingWidth(state, text);
				StringBuilder part = new StringBuilder(text);
				float charSpacing = ApplyCharSpacing(state, part);
				totalWidth += (width + wordSpacing + charSpacing) * state.HorizontalScale * scale / 100f;
				builder.Append(part);
			}
			else
			{
				float offset = -(float)segment.Items[i] * state.FontSize / 1000f;
				if (i != segment.Items.Length - 1)
				{
					if (offset > 0f)
					{
						float spaceWidth = GetSpaceWidth(state);
						if (offset >= spaceWidth / 2f)
						{
							builder.Append(' ', (int)(offset / spaceWidth + 0.5f));
						}
					}
					totalWidth += offset * state.HorizontalScale * scale / 100f;
				}
			}
		}
		// With append set, the run joins the last element, which exists because continued is only
		// set after a run created or extended one.
		if (!append)
		{
			elements.Add(new TextElement(GetLocation(matrix), builder, state.Font, state.FontSize, totalWidth, height, index, scale));
			index++;
			return;
		}
		// The word spacing between joined runs becomes (int)(WordSpacing / space width + 0.5)
		// spaces, and its scaled width is added. For example, 6 over 3 gives 2 spaces.
		if (state.WordSpacing != 0f)
		{
			elements[elements.Count - 1].Text.Append(' ', (int)(state.WordSpacing / GetSpaceWidth(state) + 0.5f));
			totalWidth += state.WordSpacing * state.HorizontalScale * scale / 100f;
		}
		elements[elements.Count - 1].Text.Append(builder);
		elements[elements.Count - 1].Scale += totalWidth;
	}

	/// <summary>
	/// Single-string form of AddTextArray. The width is (glyph width + word spacing + character
	/// spacing) × HorizontalScale / 100 × matrix scale; for example, 50 + 0 + 0 at 100% and scale 2
	/// gives 100.
	/// </summary>
	private static void AddText(List<TextElement> elements, float[] matrix, ref int index, GraphicsState state, bool append, BlockSegment segment)
	{
		float width = state.Font.MeasureWidth(segment.Body, state.FontSize);
		string text = state.Font.ToPlainText(segment.Body);
		float wordSpacing = GetWordSpacingWidth(state, text);
		StringBuilder builder = new StringBuilder(text);
		float charSpacing = ApplyCharSpacing(state, builder);
		float scale = GetScale(matrix);
		float totalWidth = (width + wordSpacing + charSpacing) * state.HorizontalScale * scale / 100f;
		float height = state.Font.GetTextHeight(state.FontSize) * scale;
		if (!append)
		{
			elements.Add(new TextElement(GetLocation(matrix), builder, state.Font, state.FontSize, totalWidth, height, index, scale));
			index++;
			return;
		}
		if (state.WordSpacing != 0f)
		{
			elements[elements.Count - 1].Text.Append(' ', (int)(state.WordSpacing / GetSpaceWidth(state) + 0.5f));
			totalWidth += state.WordSpacing * state.HorizontalScale * scale / 100f;
		}
		elements[elements.Count - 1].Text.Append(builder);
		elements[elements.Count - 1].Scale += totalWidth;
	}

	/// <summary>
	/// Always adds a new element. The caller supplies index and advances it afterwards.
	/// </summary>
	private static void AddNextLineText(List<TextElement> elements, float[] matrix, int index, GraphicsState state, InnerBlockSegment segment)
	{
		float width = state.Font.MeasureWidth(segment.Inner, state.FontSize);
		string text = state.Font.ToPlainText(segment.Inner);
		float wordSpacing = GetWordSpacingWidth(state, text);
		StringBuilder builder = new StringBuilder(text);
		float charSpacing = ApplyCharSpacing(state, builder);
		float scale = GetScale(matrix);
		float totalWidth = (width + wordSpacing + charSpacing) * state.HorizontalScale * scale / 100f;
		float height = state.Font.GetTextHeight(state.FontSize) * scale;
		elements.Add(new TextElement(GetLocation(matrix), builder, state.Font, state.FontSize, totalWidth, height, index, scale));
	}

	/// <summary>
	/// Same as AddNextLineText for the operator that also sets spacing. The caller has already
	/// stored those spacings in state, so they count toward this width.
	/// </summary>
	private static void AddNextLineTextWithSpacing(List<TextElement> elements, float[] matrix, int index, GraphicsState state, TargetSegment segment)
	{
		float width = state.Font.MeasureWidth(segment.Target, state.FontSize);
		string text = state.Font.ToPlainText(segment.Target);
		float wordSpacing = GetWordSpacingWidth(state, text);
		StringBuilder builder = new StringBuilder(text);
		float charSpacing = ApplyCharSpacing(state, builder);
		float scale = GetScale(matrix);
		float totalWidth = (width + wordSpacing + charSpacing) * state.HorizontalScale * scale / 100f;
		float height = state.Font.GetTextHeight(state.FontSize) * scale;
		elements.Add(new TextElement(GetLocation(matrix), builder, state.Font, state.FontSize, totalWidth, height, index, scale));
	}

	/// <summary>
	/// Each U+0020 in the decoded text adds WordSpacing; for example, 3 spaces at 2 units add 6.
	/// Nothing is added for a font that is both EmbeddedFont and TrueTypeFont, or for one without a
	/// space glyph.
	/// </summary>
	private static float GetWordSpacingWidth(GraphicsState state, string text)
	{
		if (state.WordSpacing != 0f)
		{
			EmbeddedFont embeddedFont = state.Font as EmbeddedFont;
			bool checkGlyph = embeddedFont == null || !(state.Font is TrueTypeFont);
			if (checkGlyph && state.Font.HasGlyph(' '))
			{
				return CountSpaces(text) * state.WordSpacing;
			}
		}
		return 0f;
	}

	/// <summary>
	/// Applies character spacing to both the text and the width. When spacing reaches half a space
	/// width, (int)(CharSpacing / space width + 0.5) spaces go after every character but the last,
	/// adding CharSpacing per gap. For example, "abc" with spacing 4 and space width 4 becomes "a b
	/// c" and returns 8. Smaller spacing leaves the text unchanged and returns CharSpacing once.
	/// Length is re-read as the text grows, and j steps past the inserted spaces.
	/// </summary>
	private static float ApplyCharSpacing(GraphicsState state, StringBuilder text)
	{
		float spaceWidth = GetSpaceWidth(state);
		float total = 0f;
		if (state.CharSpacing >= spaceWidth / 2f)
		{
			int count = (int)(state.CharSpacing / spaceWidth + 0.5f);
			for (int j = 0; j < text.Length - 1; j += count + 1)
			{
				text.Insert(j + 1, " ", count);
				total += state.CharSpacing;
			}
		}
		else
		{
			total += state.CharSpacing;
		}
		return total;
	}

	/// <summary>
	/// Falls back to 0.4 × FontSize when the font reports a zero space width; for example, size 10
	/// gives 4. This keeps the divisions by it nonzero for nonzero sizes.
	/// </summary>
	private static float GetSpaceWidth(GraphicsState state)
	{
		float width = state.Font.GetCharWidth(' ', state.FontSize);
		if (width == 0f)
		{
			width = 0.4f * state.FontSize;
		}
		return width;
	}

	private static int CountSpaces(string text)
	{
		int count = 0;
		int position = text.IndexOf(' ', 0);
		while (position != -1)
		{
			count += 1;
			position = text.IndexOf(' ', position + 1);
		}
		return count;
	}

	/// <summary>
	/// Computes sqrt(((a+c)² + (b+d)²) / 2). This gives 1 for identity and for a pure rotation such
	/// as [0 1 -1 0], and 2 for a uniform scale of 2. It converts text-space widths and heights to
	/// page units.
	/// </summary>
	private static float GetScale(float[] matrix)
	{
		return (float)Math.Sqrt((double)(((matrix[0] + matrix[2]) * (matrix[0] + matrix[2]) + (matrix[1] + matrix[3]) * (matrix[1] + matrix[3])) / 2f));
	}

	/// <summary>
	/// Translates by (Rx, Ry) along the matrix's own axes: e += Rx·a + Ry·c and f += Rx·b + Ry·d.
	/// For [2 0 0 2 10 20] and (5, 3), the origin becomes (20, 26).
	/// </summary>
	private static void MoveText(ref float[] matrix, RadiusPairSegment segment)
	{
		matrix[4] += segment.Rx * matrix[0] + segment.Ry * matrix[2];
		matrix[5] += segment.Rx * matrix[1] + segment.Ry * matrix[3];
	}

	private static void MoveText(ref float[] matrix, OffsetPairSegment segment)
	{
		matrix[4] += segment.Ox * matrix[0] + segment.Oy * matrix[2];
		matrix[5] += segment.Ox * matrix[1] + segment.Oy * matrix[3];
	}

	/// <summary>
	/// Equivalent to moving by (0, −leading), so positive leading moves down. With identity and
	/// leading 12, f drops by 12.
	/// </summary>
	private static void MoveToNextLine(ref float[] matrix, float leading)
	{
		matrix[4] -= leading * matrix[2];
		matrix[5] -= leading * matrix[3];
	}

	/// <summary>
	/// FontSize is updated even when the named resource is missing or is not a dictionary, in which
	/// case the previous font stays current.
	/// </summary>
	private static void SetFont(ref GraphicsState state, AcroFormState resources, LabelWeightSegment segment)
	{
		IChainNode font = resources.GetResource(segment.Label, ScaleLevel.Font);
		if (font is PdfDictionary2)
		{
			state.Font = FontBackend.FromDictionary(font as PdfDictionary2);
		}
		state.FontSize = segment.Weight;
	}

	private static void SetMatrix(ref float[] matrix, SixValueSegment segment)
	{
		matrix[0] = segment.Value1;
		matrix[1] = segment.Value2;
		matrix[2] = segment.Value3;
		matrix[3] = segment.Value4;
		matrix[4] = segment.Value5;
		matrix[5] = segment.Value6;
	}

	private static void ResetMatrix(ref float[] matrix)
	{
		matrix[0] = 1f;
		matrix[1] = 0f;
		matrix[2] = 0f;
		matrix[3] = 1f;
		matrix[4] = 0f;
		matrix[5] = 0f;
	}

	/// <summary>
	/// Sets CTM = operand × CTM, so the new transform acts before the existing one. The six
	/// operands arrive in the X1..Y3 fields.
	/// </summary>
	private static void ConcatMatrix(ref float[] matrix, CurveToOperator op)
	{
		PreMultiply(new float[]
		{
			op.X1,
			op.Y1,
			op.X2,
			op.Y2,
			op.X3,
			op.Y3
		}, ref matrix);
	}

	/// <summary>
	/// Affine product left × right in [a b c d e f] row-vector form, written into result. result
	/// must be a different array from left and right, since its entries are overwritten while both
	/// inputs are still being read.
	/// </summary>
	private static void Multiply(float[] left, float[] right, ref float[] result)
	{
		result[0] = left[0] * right[0] + left[1] * right[2];
		result[1] = left[0] * right[1] + left[1] * right[3];
		result[2] = left[2] * right[0] + left[3] * right[2];
		result[3] = left[2] * right[1] + left[3] * right[3];
		result[4] = left[4] * right[0] + left[5] * right[2] + right[4];
		result[5] = left[4] * right[1] + left[5] * right[3] + right[5];
	}

	/// <summary>
	/// Computes left × matrix into temporaries before writing, so matrix can serve as both input
	/// and output.
	/// </summary>
	private static void PreMultiply(float[] left, ref float[] matrix)
	{
		float a = left[0] * matrix[0] + left[1] * matrix[2];
		float b = left[0] * matrix[1] + left[1] * matrix[3];
		float c = left[2] * matrix[0] + left[3] * matrix[2];
		float d = left[2] * matrix[1] + left[3] * matrix[3];
		float e = left[4] * matrix[0] + left[5] * matrix[2] + matrix[4];
		float f = left[4] * matrix[1] + left[5] * matrix[3] + matrix[5];
		matrix[0] = a;
		matrix[1] = b;
		matrix[2] = c;
		matrix[3] = d;
		matrix[4] = e;
		matrix[5] = f;
	}

	private class TextFragmentComparer : IComparer<TextElement>
	{
		/// <summary>
		/// Orders elements top to bottom (larger Y first), then left to right, with a tolerance. An
		/// element to the left that lies within half its own size below the other's baseline is
		/// placed first as part of the same line. For example, A at (50, 100) and B at (10, 96)
		/// with B's size 10 give 96 + 5 &gt;= 100, so B sorts first. Equal positions fall back to
		/// Index.
		/// </summary>
		public int Compare(TextElement textA, TextElement textB)
		{
			if (textA.Location.Y > textB.Location.Y)
			{
				if (textA.Location.X < textB.Location.X)
				{
					return -1;
				}
				if (textA.Location.X > textB.Location.X)
				{
					if (textB.Location.Y + textB.Size / 2f >= textA.Location.Y)
					{
						return 1;
					}
					return -1;
				}
				if (textA.Index < textB.Index)
				{
					return -1;
				}
				if (textA.Index > textB.Index)
				{
					return 1;
				}
			}
			if (textA.Location.Y < textB.Location.Y)
			{
				if (textA.Location.X < textB.Location.X)
				{
					if (textA.Location.Y + textA.Size / 2f >= textB.Location.Y)
					{
						return -1;
					}
					return 1;
				}
				if (textA.Location.X > textB.Location.X)
				{
					return 1;
				}
				if (textA.Index < textB.Index)
				{
					return -1;
				}
				if (textA.Index > textB.Index)
				{
					return 1;
				}
			}
			if (textA.Location.X < textB.Location.X)
			{
				return -1;
			}
			if (textA.Location.X > textB.Location.X)
			{
				return 1;
			}
			if (textA.Index < textB.Index)
			{
				return -1;
			}
			if (textA.Index > textB.Index)
			{
				return 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Text state saved and restored along with the matrices. HorizontalScale is a percentage
	/// defaulting to 100, and the width calculations divide it by 100.
	/// </summary>
	private class GraphicsState
	{
		public void Reset()
		{
			this.charSpacing = 0f;
			this.wordSpacing = 0f;
			this.horizontalScale = 100f;
			this.leading = 0f;
			this.fontSize = 0f;
			this.renderMode = default(ConnectionKind);
			this.rise = 0f;
			this.font = null;
		}

		public GraphicsState()
		{
			this.charSpacing = 0f;
			this.wordSpacing = 0f;
			this.horizontalScale = 100f;
			this.leading = 0f;
			this.fontSize = 0f;
			this.renderMode = default(ConnectionKind);
			this.rise = 0f;
			this.font = null;
		}

		/// <summary>
		/// Copy made for SaveState. The numeric fields are copied, while the font reference is
		/// shared.
		/// </summary>
		public GraphicsState(GraphicsState other)
		{
			this.charSpacing = other.charSpacing;
			this.wordSpacing = other.wordSpacing;
			this.horizontalScale = other.horizontalScale;
			this.leading = other.leading;
			this.fontSize = other.fontSize;
			this.renderMode = other.renderMode;
			this.rise = other.rise;
			this.font = other.font;
		}

		public float CharSpacing
		{
			get
			{
				return this.charSpacing;
			}
			set
			{
				this.charSpacing = value;
			}
		}

		public float WordSpacing
		{
			get
			{
				return this.wordSpacing;
			}
			set
			{
				this.wordSpacing = value;
			}
		}

		public float HorizontalScale
		{
			get
			{
				return this.horizontalScale;
			}
			set
			{
				this.horizontalScale = value;
			}
		}

		/// <summary>
		/// Distance the next-line operators move down. It is set directly, or from the negated
		/// vertical offset of the move-and-set-leading operator.
		/// </summary>
		public float Leading
		{
			get
			{
				return this.leading;
			}
			set
			{
				this.leading = value;
			}
		}

		/// <summary>
		/// Starts at 0 until a font operator sets it. Text heights, widths and space widths scale
		/// with it.
		/// </summary>
		public float FontSize
		{
			get
			{
				return this.fontSize;
			}
			set
			{
				this.fontSize = value;
			}
		}

		public ConnectionKind RenderMode
		{
			get
			{
				return this.renderMode;
			}
			set
			{
				this.renderMode = value;
			}
		}

		public float Rise
		{
			get
			{
				return this.rise;
			}
			set
			{
				this.rise = value;
			}
		}

		public FontBackend Font
		{
			get
			{
				return this.font;
			}
			set
			{
				this.font = value;
			}
		}

		private float charSpacing;

		private float wordSpacing;

		private float horizontalScale;

		private float leading;

		private float fontSize;

		private FontBackend font;

		private ConnectionKind renderMode;

		private float rise;
	}
}
