/*
 * Lays out a GS1 DataBar Expanded Stacked symbol as rectangles. BuildBarRectangles splits the
 * binary data into 12-bit codewords, puts a checksum element first and deals the elements into
 * rows of up to StackedSegmentsNumber segments. For each row it builds two lists in step: run
 * widths for guards, groups and finders, and a module-by-module separator that inverts those runs.
 * The helper methods turn both lists into entries in the inherited barRectangles collection while
 * advancing x, and rows are stacked by advancing y.
 */
using System;
using System.Drawing;

class GS1ExpandedStackedSymbology : DataBarSymbology
{
public GS1ExpandedStackedSymbology() : base(Bytescout.BarCode.Internal.TrueSymbologyType.GS1_DataBar_Expanded_Stacked) {}
public GS1ExpandedStackedSymbology(BarcodeSymbology source) : base(source, Bytescout.BarCode.Internal.TrueSymbologyType.GS1_DataBar_Expanded_Stacked) {}

public override string GetAllowedCharsHint()
{ 
return "GS1_DataBar_Expanded_Stacked";
}

public int StackedSegmentsNumber
{ 
get{ return Options.GS1ExpandedStackedSegmentsNumber; }
set{ Options.GS1ExpandedStackedSegmentsNumber = value; }
}

/// <summary>
/// Writes each run of widths as that many single modules, with colours alternating from 0 (space)
/// when startWithSpace and from 1 otherwise. When reversed, the widths are read from the end, and
/// parity counts from the end so the first run written still takes the starting colour.
/// </summary>
private void AppendInvertedPattern(CodewordList modules, int[] widths, bool startWithSpace, bool reversed)
{
if (reversed) {
int reverseIndex;
for (reverseIndex = widths.Length - 1; reverseIndex >= 0; reverseIndex--) {
int color = (startWithSpace) ? 0 : 1;
if ((widths.Length - 1 - reverseIndex) % 2 != 0) color = 1 - color;

int count;
for (count = 0; count < widths[reverseIndex]; count++) modules.Add(color);}
return;}

int index;
for (index = 0; index < widths.Length; index++) {
int moduleColor = (startWithSpace) ? 0 : 1;
if (index % 2 != 0) moduleColor = 1 - moduleColor;
int moduleCount;
for (moduleCount = 0; moduleCount < widths[index]; moduleCount++)
modules.Add(moduleColor);
}
}

/// <summary>
/// Works like AppendInvertedPattern, but a run whose colour would be 1 becomes modules that
/// alternate against the previous module. This reads modules[Count - 1], so the list must already
/// hold at least one module, which the guard added first ensures.
/// </summary>
private void AppendFinderSeparator(CodewordList modules, int[] widths, bool startWithSpace, bool reversed)
{
if (reversed) {
int reverseIndex;
for (reverseIndex = widths.Length - 1; reverseIndex >= 0; reverseIndex--) {
int color = (startWithSpace) ? 0 : 1;
if ((widths.Length - 1 - reverseIndex) % 2 != 0) color = 1 - color;

if (color == 0) {
int count;
for (count = 0; count < widths[reverseIndex]; count++) modules.Add(color);
} else { int alternateCount;
for (alternateCount = 0; alternateCount < widths[reverseIndex]; alternateCount++)
modules.Add((modules[modules.Count - 1] == 1 ? 0 : 1));
}
}
return;
}

int index;
for (index = 0; index < widths.Length; index++) {
int moduleColor = (startWithSpace) ? 0 : 1;
if (index % 2 != 0) moduleColor = 1 - moduleColor;

if (moduleColor == 0) {
int moduleCount;
for (moduleCount = 0; moduleCount < widths[index]; moduleCount++)
modules.Add(moduleColor);
continue;
}
int alternateModuleCount;
for (alternateModuleCount = 0; alternateModuleCount < widths[index]; alternateModuleCount++)
modules.Add((modules[modules.Count - 1] == 1 ? 0 : 1));
}
}

/// <summary>
/// Treats the list as run widths and adds one rectangle for each bar run, moving x by every run's
/// width. Bars are the odd positions when oddAreBars is set and the even ones otherwise. Reversed
/// drawing counts positions from the end.
/// </summary>
private void AddBarRectangles(CodewordList widths, int x, int y, int moduleWidth, int height, bool oddAreBars, bool reversed)
{
if (reversed) {
int reverseIndex;
for (reverseIndex = widths.Count - 1; reverseIndex >= 0; reverseIndex--) {
if (oddAreBars && (widths.Count - 1 - reverseIndex) % 2 != 0)
barRectangles.Add(new Rectangle(x, y, moduleWidth * widths[reverseIndex], height));
else if (!oddAreBars && (widths.Count - 1 - reverseIndex) % 2 == 0) barRectangles.Add(new Rectangle(x, y, moduleWidth * widths[reverseIndex], height));
x += moduleWidth * widths[reverseIndex];
}
return;
}
int index;
for (index = 0; index < widths.Count; index++) {
if (oddAreBars && index % 2 != 0)
barRectangles.Add(new Rectangle(x, y, moduleWidth * widths[index], height));
else if (!oddAreBars && index % 2 == 0)
barRectangles.Add(new Rectangle(x, y, moduleWidth * widths[index], height));
x += moduleWidth * widths[index];
}
}

/// <summary>
/// Adds one width-wide rectangle per module equal to 1 and leaves a gap for 0.
/// </summary>
private void AddModuleRectangles(CodewordList modules, int x, int y, int width, int height, bool reversed)
{
if (reversed) {
for (int reverseIndex = modules.Count - 1; reverseIndex >= 0; reverseIndex--) {
int module = modules[reverseIndex];
if (module == 1) barRectangles.Add(new Rectangle(x, y, width, height));
x += width;
}
return;
}
int index;
for (index = 0; index < modules.Count; index++) {
int module = modules[index];
if (module == 1) barRectangles.Add(new Rectangle(x, y, width, height));
x += width;
}
}

/// <summary>
/// Draws the alternating line between rows: only odd indexes from 4 to moduleCount - 5 are dark, so
/// the ends stay light. For example, moduleCount 10 leaves index 5 as the only dark module.
/// </summary>
private void AddSeparatorLine(int moduleCount, int x, int y, int width, int height)
{
for (int index = 0; index < moduleCount; index++) {
int parity = index % 2;
if (parity != 0 && index > 3 && index < moduleCount - 4)
barRectangles.Add(new Rectangle(x, y, width, height));
x += width;
}
}

protected override Size BuildBarRectangles(Graphics graphics, Font font)
{
string encodedText = GetEncodedText(false);
string binaryData = GetBinaryData(StackedSegmentsNumber);
// The data must be whole 12-bit codewords and at most 21 of them.
if (binaryData.Length > 21 * 12 || binaryData.Length % 12 != 0) throw new Bytescout.BarCode.BarcodeException("GS1_DataBar_Expanded_Stacked segments wrong");
CodewordList codewords = new CodewordList();
int chunkIndex;
for (chunkIndex = 0; chunkIndex < binaryData.Length / 12; chunkIndex++) {
string chunk = binaryData.Substring(chunkIndex * 12, 12);
codewords.Add(System.Convert.ToInt16(chunk, 2));
}

int[][] groupWidths = new int[codewords.Count][];
int group;
for (group = 0; group < codewords.Count; group++) groupWidths[group] = GetElementWidths(codewords[group]);

// The checksum value also carries the data codeword count, offset by three.
int checksum = 211 * (codewords.Count - 3) + ComputeChecksum(groupWidths);
int[][] elements = new int[codewords.Count + 1][];
elements[0] = GetElementWidths(checksum);
int element;
for (element = 0; element < codewords.Count; element++) elements[element + 1] = groupWidths[element];

// Picks the finder sequence row from the element count. Five elements (four codewords) give (5 -
// 2) / 2 = 1, and four elements give (4 - 3) / 2 = 0.
int finderSequence = (elements.Length - 1) % 2 == 0 ? (elements.Length - 2) / 2 : (elements.Length - 3) / 2;
CodewordList rowModules = new CodewordList();
int rowCount = (int)System.Math.Ceiling((double)elements.Length / StackedSegmentsNumber); // number of rows
int elementIndex = 0;
// True for 4 or 8 segments, since 4 / 2 = 2 is even, and false for 2 or 6. Only then are odd rows
// drawn mirrored.
bool evenRowSegments = StackedSegmentsNumber > 2 && StackedSegmentsNumber / 2 % 2 == 0;
Size size = new Size();
int x = 0;
int y = 0;
int barHeight = BarHeight;
int moduleWidth = NarrowBarWidth;
Size captionSize = MeasureCaption(graphics, font);
int row;
for (row = 0; row < rowCount; row++) {
// Odd rows build their guards mirrored and colour bars on even run positions.
bool reversedRow = row % 2 != 0;
bool reversedDrawing = reversedRow && evenRowSegments;
rowModules = new CodewordList(); int finderCount = 0;
CodewordList separator = new CodewordList();

// first guard
DataBarEncoder.AppendPattern(rowModules, GuardPattern, reversedRow);
// inverted guard
AppendInvertedPattern(separator, GuardPattern, !reversedRow, false);

int segment;
for (segment = 0; segment < StackedSegmentsNumber; segment++) {
if (elementIndex >= elements.Length) break;
if (elementIndex % 2 == 0) {
// inverted group
AppendInvertedPattern(separator, elements[elementIndex], ((evenRowSegments) ? rowModules.Count % 2 != 0 : (rowModules.Count % 2 != 0 ^ reversedRow)), false);
// group
DataBarEncoder.AppendPattern(rowModules, elements[elementIndex], false);
// finder
int finder = FinderSequences[finderSequence][(elementIndex + 1) / 2 + 1];
// A negative finder number selects the same pattern written in reverse.
if (finder > 0) {
AppendFinderSeparator(separator, FinderPatterns[finder - 1], ((evenRowSegments) ? rowModules.Count % 2 != 0 : (rowModules.Count % 2 != 0 ^ reversedRow)), false);
DataBarEncoder.AppendPattern(rowModules, FinderPatterns[finder - 1], false);
finderCount++;
} else {
AppendFinderSeparator(separator, FinderPatterns[-finder - 1], ((evenRowSegments) ? rowModules.Count % 2 != 0 : (rowModules.Count % 2 != 0 ^ reversedRow)), true);
DataBarEncoder.AppendPattern(rowModules, FinderPatterns[-finder - 1], true);
finderCount++;
}
} else {
// inverted group
AppendInvertedPattern(separator, elements[elementIndex], ((evenRowSegments) ? rowModules.Count % 2 != 0 : (rowModules.Count % 2 != 0 ^ reversedRow)), true);
// group
DataBarEncoder.AppendPattern(rowModules, elements[elementIndex], true);
}
elementIndex++;
}

// second guard
DataBarEncoder.AppendPattern(rowModules, GuardPattern, reversedRow);
// inverted guard
AppendInvertedPattern(separator, GuardPattern, !reversedRow, false);
// first four highest modules and the last four lowest module must always be background

int edge;
// This assumes the separator holds at least eight modules.
for (edge = 0; edge < 4; edge++) {
separator[edge] = 0;
separator[separator.Count - 1 - edge] = 0;
}
// A mirrored last row with an odd number of finders is drawn forwards instead. It is shifted by
// one module: a leading separator space and a wider first run.
if ((row == rowCount - 1 && finderCount % 2 != 0) && reversedDrawing) {
separator.Insert(0, 0);
rowModules[0]++;
reversedRow = false;
reversedDrawing = false;
}

// Every row but the first gets its own separator directly above it.
if (row > 0) {
x = 0;
AddModuleRectangles(separator, x, y, moduleWidth, moduleWidth, reversedDrawing);
y += moduleWidth;
}

x = 0;
AddBarRectangles(rowModules, x, y, moduleWidth, barHeight, !reversedRow, reversedDrawing);
y += barHeight;

// Between rows the order is separator, alternating line, then the next row's separator, each one
// module high.
if (row < rowCount - 1) {
// top line & separator patterns
x = 0;
AddModuleRectangles(separator, x, y, moduleWidth, moduleWidth, reversedDrawing);
y += moduleWidth;
// second line
x = 0;
AddSeparatorLine(separator.Count, x, y, moduleWidth, moduleWidth);
y += moduleWidth;
}
}

int columns = StackedSegmentsNumber > codewords.Count + 1 ? codewords.Count + 1 : StackedSegmentsNumber;
// For example, four columns give 4*17 + 2*15 + 4 = 102 modules.
size.Width = columns * 17 * moduleWidth + (int)System.Math.Ceiling(columns / 2d) * 15 * moduleWidth + moduleWidth * 4;
size.Height = y + captionSize.Height / 2;
return size;
}
}
