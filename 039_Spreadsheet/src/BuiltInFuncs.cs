/*
 * Supplies formula tokens and a table of custom spreadsheet functions. RecordHeader2 reads a
 * subcode byte and fixed fields from a raw token buffer, StringPair holds two strings, and
 * RangeRecordBase declares the bounds and absolute flags that a range token exposes.
 * FunctionLibrary's static constructor registers function delegates under string keys in three
 * sorted lists, and FunctionGroups reaches two of those lists by the keys 7 and 49. Each function
 * takes argument objects and the calling cell, pulls numbers or dates out of ranges and arrays
 * through shared helpers, and returns a value or a FORMULAERROR, throwing BuiltInFuncException
 * when the argument count is wrong.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// This token has no value of its own, so GetValue returns null; its content is read through the
/// accessors over the shared buffer.
/// </summary>
internal class RecordHeader2 : OperandToken
{
	private byte code;

	internal RecordHeader2( byte[] bytes, ushort position )
		: base( bytes, position )
	{
		// The subcode is the byte right after the token's first byte, and it decides the size
		// below.
		code = bytes[ position + 1 ];
		size = 2;

		// Size counts the two header bytes, and only the listed subcodes carry four more. For
		// example, subcode 3 gives size 6, while subcode 4 stays at 2.
		switch( code )
		{
			case 1:
			case 2:
			case 3:
			case 6:
			case 7:
			case 10:
			case 11:
			case 13:
			case 15:
			case 16:
			case 29:
				size += 4;
				break;
		}
	}

	public byte Code
	{
		get { return code; }
	}

	public uint Length
	{
		get { return GetUInt16At( 2 ); }
	}

	/// <summary>
	/// Keeps only the low eight bits of the 16-bit field read at index 4, so 0x8012 gives 0x12. The
	/// two flags below test bits 15 and 14 of that same field.
	/// </summary>
	public uint LowByte
	{
		get { return GetUInt16At( 4 ) & 0xFFu; }
	}

	public bool HighFlag
	{
		get { return ( GetUInt16At( 4 ) & 0x8000u ) == 0x8000u; }
	}

	public bool MidFlag
	{
		get { return ( GetUInt16At( 4 ) & 0x4000u ) == 0x4000u; }
	}

	internal override object GetValue()
	{
		return null;
	}

	/// <summary>
	/// The index is added to the base's offset into buffer, so index 0 is the byte at that offset.
	/// </summary>
	public byte ReadByte( ushort index )
	{
		return buffer[ offset + index ];
	}

	/// <summary>
	/// BitConverter reads the two bytes in the machine's byte order.
	/// </summary>
	public ushort ReadUInt16( ushort index )
	{
		return BitConverter.ToUInt16( buffer, offset + index );
	}

	/// <summary>
	/// This is the same field as Length, narrowed to ushort.
	/// </summary>
	public ushort ShortValue
	{
		get { return (ushort) GetUInt16At( 2 ); }
	}
}

internal class StringPair : OperandToken
{
	private string first;
	private string second;
	private object result;

	public string First
	{
		get { return first; }
		set { first = value; }
	}

	public string Second
	{
		get { return second; }
		set { second = value; }
	}

	internal StringPair( string first, string second )
		: base( 0xA0 )
	{
		First = first;
		Second = second;
	}

	internal override object GetValue()
	{
		return result;
	}

	public override string ToString()
	{
		// The text form is the two strings joined with no separator, so "A" and "1" give "A1".
		return First + Second;
	}
}

/// <summary>
/// A range token exposes row and column bounds plus one absolute flag per edge, and subclasses
/// decide how these are stored. It is built either over a buffer position or from a bare token
/// code.
/// </summary>
internal abstract class RangeRecordBase : OperandToken
{
	public abstract uint RowStart { get; set; }
	public abstract uint RowEnd { get; set; }
	public abstract uint ColStart { get; set; }
	public abstract uint ColEnd { get; set; }
	public abstract bool FirstRowAbsolute { get; set; }
	public abstract bool LastRowAbsolute { get; set; }
	public abstract bool FirstColAbsolute { get; set; }
	public abstract bool LastColAbsolute { get; set; }

	internal RangeRecordBase( byte[] bytes, ushort position )
		: base( bytes, position )
	{
	}

	internal RangeRecordBase( byte code )
		: base( code )
	{
	}
}

internal class FunctionLibrary
{
	public static SortedList Functions;
	public static SortedList FunctionsGroupSeven;
	public static SortedList FunctionsGroupFortyNine;
	public static Hashtable FunctionGroups;

	/// <summary>
	/// Each function goes into Functions and into both group lists under separate keys, except
	/// CountIfsArray, which only goes into Functions. SortedList.Add throws on a duplicate key, so
	/// keys must stay distinct within each list.
	/// </summary>
	static FunctionLibrary()
	{
		Functions = new SortedList();
		FunctionsGroupSeven = new SortedList();
		FunctionsGroupFortyNine = new SortedList();
		FunctionGroups = new Hashtable();

		Functions.Add( StringTable3.GetString( "", 58005 ), new CustomFunction( EDate ) );
		FunctionsGroupSeven.Add( StringTable3.GetString( "", 63369 ), new CustomFunction( EDate ) );
		FunctionsGroupFortyNine.Add( StringTable3.GetString( "", 61391 ), new CustomFunction( EDate ) );
		Functions.Add( StringTable3.GetString( "", 58884 ), new CustomFunction( Xirr ) );
		FunctionsGroupSeven.Add( StringTable3.GetString( "", 61177 ), new CustomFunction( Xirr ) );
		FunctionsGroupFortyNine.Add( StringTable3.GetString( "", 62434 ), new CustomFunction( Xirr ) );
		Functions.Add( StringTable3.GetString( "", 60804 ), new CustomFunction( Xnpv ) );
		FunctionsGroupSeven.Add( StringTable3.GetString( "", 57798 ), new CustomFunction( Xnpv ) );
		FunctionsGroupFortyNine.Add( StringTable3.GetString( "", 60152 ), new CustomFunction( Xnpv ) );
		Functions.Add( StringTable3.GetString( "", 58670 ), new CustomFunction( EOMonth ) );
		FunctionsGroupSeven.Add( StringTable3.GetString( "", 59016 ), new CustomFunction( EOMonth ) );
		FunctionsGroupFortyNine.Add( StringTable3.GetString( "", 62397 ), new CustomFunction( EOMonth ) );
		Functions.Add( StringTable3.GetString( "", 61961 ), new CustomFunction( IfError ) );
		FunctionsGroupSeven.Add( StringTable3.GetString( "", 63404 ), new CustomFunction( IfError ) );
		FunctionsGroupFortyNine.Add( StringTable3.GetString( "", 58782 ), new CustomFunction( IfError ) );
		Functions.Add( StringTable3.GetString( "", 57638 ), new CustomFunction( CountIfsArray ) );

		// The group keys are boxed ushorts, so a lookup must also pass a ushort. A boxed int 7 is
		// a different Hashtable key.
		FunctionGroups.Add( (ushort) 7, FunctionsGroupSeven );
		FunctionGroups.Add( (ushort) 49, FunctionsGroupFortyNine );
	}

	/// <returns>double[] OR FORMULAERROR</returns>
	private static object GetNumbers( object param )
	{
		// For a range, cells that TryGetNumber rejects are skipped. For an array, the first
		// non-number aborts with #VALUE. Any other argument type yields #NUM, and an empty range
		// yields an empty array.
		DoubleList dList = new DoubleList();
		double val;

		if( param is AbsoluteRangeReference )
		{
			AbsoluteRangeReference range = (AbsoluteRangeReference) param;

			// Both bounds are inclusive, and values come out row by row; callers pair them with
			// dates index by index.
			for( int row = (int) range.RowStart; row <= range.RowEnd; ++row )
				for( int col = (int) range.ColStart; col <= range.ColEnd; ++col )
					if( FormulaFunctions.TryGetNumber( range.Cells[ row, col ], out val ) )
						dList.Add( val );
		}
		else if( param is MultiSheetRange )
		{
			//  process spreadsheet 3D range
			MultiSheetRange range = (MultiSheetRange) param;

			// Each sheet contributes the same block in sheet order, so a 2x2 range over 3 sheets
			// gives 12 candidate cells.
			for( int i = 0; i < range.Sheets.Length; ++i )
				for( int row = (int) range.RowStart; row <= range.RowEnd; ++row )
					for( int col = (int) range.ColStart; col <= range.ColEnd; ++col )
						if( FormulaFunctions.TryGetNumber( range.Sheets[ i ][ row, col ], out val ) )
							dList.Add( val );
		}
		else if( param is ArrayValue )
		{
			// The array's size comes from GetLength on the 2D grid, not from any range bounds.
			object[,] array = (object[,]) ( (ArrayValue) param ).GetValue();

			for( int row = 0; row < array.GetLength( 0 ); ++row )
				for( int col = 0; col < array.GetLength( 1 ); ++col )
				{
					if( SpreadsheetUtils.IsNumber( array[ row, col ] ) )
						dList.Add( Convert.ToDouble( array[ row, col ] ) );
					else
						return FORMULAERROR.VALUE;
				}
		}
		else
		{
			return FORMULAERROR.NUM;
		}

		return dList.ToArray();
	}

	/// <returns>double[] OR FORMULAERROR</returns>
	private static object GetNumbersAndDates( object param )
	{
		// Works like GetNumbers but also accepts text cells that parse as a date, adding that
		// date's OLE serial. Arrays are not handled and give #NUM, which is the case where Xnpv
		// falls back to GetNumbers.
		DoubleList dList = new DoubleList();
		double val;
		DateTime dateVal;

		if( param is AbsoluteRangeReference )
		{
			AbsoluteRangeReference range = (AbsoluteRangeReference) param;

			for( int row = (int) range.RowStart; row <= range.RowEnd; ++row )
				for( int col = (int) range.ColStart; col <= range.ColEnd; ++col )
				{
					if( FormulaFunctions.TryGetNumber( range.Cells[ row, col ], out val ) )
						dList.Add( val );

					//  try dates
					if( ( range.Cells[ row, col ].CellType == CellType.LABEL ||
						  range.Cells[ row, col ].CellType == CellType.LABELSST ) &&
						FormulaFunctions.TryParseDate( Convert.ToString( range.Cells[ row, col ].Value ), out dateVal ) )
						dList.Add( dateVal.ToOADate() );
				}
		}
		else if( param is MultiSheetRange )
		{
			//  process spreadsheet 3D range
			MultiSheetRange range = (MultiSheetRange) param;

			for( int i = 0; i < range.Sheets.Length; ++i )
				for( int row = (int) range.RowStart; row <= range.RowEnd; ++row )
					for( int col = (int) range.ColStart; col <= range.ColEnd; ++col )
					{
						if( FormulaFunctions.TryGetNumber( range.Sheets[ i ][ row, col ], out val ) )
							dList.Add( val );

						//  try dates
						if( ( range.Sheets[ i ][ row, col ].CellType == CellType.LABEL ||
							  range.Sheets[ i ][ row, col ].CellType == CellType.LABELSST ) &&
							FormulaFunctions.TryParseDate( Convert.ToString( range.Sheets[ i ][ row, col ].Value ), out dateVal ) )
							dList.Add( dateVal.ToOADate() );
					}
		}
		else
		{
			return FORMULAERROR.NUM;
		}

		return dList.ToArray();
	}

	/// <summary>
	/// Each value is discounted by (1+rate) raised to its day distance from the first date divided
	/// by 365, and the first value is taken undiscounted. For example, values -100 and 110 at dates
	/// 0 and 365 with rate 0.1 give -100 + 110/1.1 = 0. values needs at least one entry, and dates
	/// needs at least as many entries as values.
	/// </summary>
	internal static double ComputeXnpv( double[] values, double[] dates, double guess )
	{
		// The rate is clamped so that 1+guess stays positive. At or below -1, Math.Pow with a
		// fractional exponent would give NaN or feed a zero divisor.
		if( guess <= -1 ) guess = -0.99999999;
		double rvar = values[0];
		for( int i = 1; i < values.Length; i++ )
			rvar += values[i] / Math.Pow( 1 + guess, ( dates[i] - dates[0] ) / 365 );
		return rvar;
	}

	public static object Xirr( object[] args, Cell parentCell )
	{
		// The arguments are values and dates, and an optional third argument gives the starting
		// guess.
		if( args.Length < 2 )
			throw new BuiltInFuncException( ResourceStrings.WrongArgumentType );

		int iterLimit = 100;

		// Errors from the helpers pass through unchanged, and both arrays must end up the same
		// length.
		object _temp = GetNumbers( args[0] );
		double[] values;
		if( _temp is double[] ) values = (double[]) _temp;
		else if( _temp is FORMULAERROR ) return _temp;
		else return FORMULAERROR.NUM;
		_temp = GetNumbersAndDates( args[1] );
		double[] dates;
		if( _temp is double[] ) dates = (double[]) _temp;
		else if( _temp is FORMULAERROR ) return _temp;
		else return FORMULAERROR.NUM;
		if( values.Length != dates.Length ) return FORMULAERROR.NUM;

		double guess;

		if( args.Length > 2 )
		{
			_temp = FormulaFunctions.CoerceToNumber( args[2], parentCell );
			if( _temp is double ) guess = (double)_temp;
			else if( _temp is FORMULAERROR ) return _temp;
			else return FORMULAERROR.NUM;
		}
		else
		{
			guess = 0.1;
		}

		// Bracketing starts from [guess-0.5, guess+0.5], for example [-0.4, 0.6] with the default
		// guess, and widens both ends by 0.5 per pass until the NPVs at the two ends differ in
		// sign.
		double step = 0.5;
		double left = guess - step;
		double right = guess + step;
		double excT2 = 0;
		double excSumA = 0;
		double excSumB = 0;
		double xIRR = 0;
		int iterNum = 0;

		excSumA = ComputeXnpv( values, dates, left );
		excSumB = ComputeXnpv( values, dates, right );
		// Same-sign NPVs mean no root is known to lie between the ends. The counter only advances
		// while the signs match, which caps the widening near the iteration limit.
		while( excSumA * excSumB > 0 && !( iterNum++ > iterLimit ) )
		{
			left -= step;
			right += step;
			excSumA = ComputeXnpv( values, dates, left );
			excSumB = ComputeXnpv( values, dates, right );
		}

		// No sign change was found, so the exception message carries the final bounds.
		if( iterNum > iterLimit )
			throw ( new BuiltInFuncException( left.ToString() + StringTable3.GetString( "", 61089 ) + right.ToString() + StringTable3.GetString( "", 62051 ) ) );

		// The counter is reset so that bisection gets its own iteration budget.
		iterNum = 0;
		do
		{
			if( excSumA == 0 && excSumB == 0 )
				return new BuiltInFuncException( StringTable3.GetString( "", 59967 ) );

			if( excSumA * excSumB > 0 )
				throw ( new BuiltInFuncException( left.ToString() + StringTable3.GetString( "", 61089 ) + right.ToString() + StringTable3.GetString( "", 62051 ) ) );

			// Bisect interval and determine the subinterval in which the solution lies
			xIRR = ( left + right ) / 2;
			excT2 = ComputeXnpv( values, dates, xIRR );

			// A sign change between the left end and the midpoint puts the root in the left half,
			// so the right end moves in; otherwise the left end does. Each pass halves the
			// interval, so a starting width of 1 reaches the 1e-8 half-width bound after 26
			// passes.
			if( excT2 * excSumA < 0 )
			{
				right = xIRR;
				excSumB = excT2;
			}
			else
			{
				left = xIRR;
				excSumA = excT2;
			}
		}
		while( Math.Abs( left - right ) / 2 > 1e-8 && excT2 != 0 && iterNum++ <= iterLimit );

		// The last midpoint is returned; it is within tolerance of the root unless the iteration
		// cap or an exact zero stopped the loop first.
		return xIRR;
	}

	public static object Xnpv( object[] args, Cell parentCell )
	{
		// The arguments are rate, values and dates, in that order.
		if( args.Length < 3 )
			throw new BuiltInFuncException( ResourceStrings.WrongArgumentType );

		double rate;

		object _temp = FormulaFunctions.CoerceToNumber( args[0], parentCell );
		if (_temp is double)
		{
			rate = (double)_temp;
		}
		else if (_temp is FORMULAERROR)
		{
			return _temp;
		}
		else
		{
			return FORMULAERROR.NUM;
		}

		_temp = GetNumbers( args[1] );
		double[] values;
		if( _temp is double[] )
		{
			values = (double[])_temp;
		}
		else if( _temp is FORMULAERROR )
		{
			return _temp;
		}
		else
		{
			return FORMULAERROR.NUM;
		}
		// Dates are first read with text dates allowed. If that yields no array, as for an array
		// argument, they are read as plain numbers.
		_temp = GetNumbersAndDates( args[2] );
		double[] dates;
		if (_temp is double[])
		{
			dates = (double[])_temp;
		}
		else
		{
			_temp = GetNumbers( args[2] );
			if( _temp is double[] )
			{
				dates = (double[])_temp;
			}
			else if( _temp is FORMULAERROR )
			{
				return _temp;
			}
			else
			{
				return FORMULAERROR.NUM;
			}
		}
		// Each value needs exactly one date, so mismatched counts give #NUM.
		if ( values.Length != dates.Length )
		{
			return FORMULAERROR.NUM;
		}

		return ComputeXnpv( values, dates, rate );
	}

	public static object EDate( object[] args, Cell parentCell )
	{
		if( args.Length != 2 )
			throw new BuiltInFuncException( String.Format( ResourceStrings.WrongNumberOfArguments, 2 ) );

		// The start is coerced to a date serial, and errors pass through unchanged.
		object startVal = FormulaFunctions.CoerceToOADate( args[0], parentCell );

		if( startVal is FORMULAERROR )
			return startVal;

		// Convert.ToInt32 rounds a fractional serial to a whole day (half to even), which drops
		// any time of day.
		double startValD = Convert.ToInt32( startVal );

		DateTime result;

		if( parentCell.Worksheet.Spreadsheet.Option_1904System )
		{
			result = DateTime.FromOADate( startValD + 1462 );  //  add 1462 because of different base year
		}
		else
		{
			// Below serial 60 the spreadsheet count runs one day behind OLE dates, so 1 is added;
			// for example, serial 59 becomes OLE date 60. From 61 on, the two numbers coincide.
			if( startValD < 60 )
				result = DateTime.FromOADate( startValD + 1 );
			else
				result = DateTime.FromOADate( startValD );  //  EXCEL bug!!! interprets 1900 as leap year!!
		}

		double months = 0;

		// The month count is parsed from the argument's string form rather than coerced like the
		// start.
		if( !FormulaFunctions.TryGetDouble( Convert.ToString( args[1] ), out months ) )
			return FORMULAERROR.VALUE;

		// The cast truncates toward zero, so 2.9 adds 2 months and -1.5 subtracts 1. AddMonths
		// clamps the day to the target month's length, so a 31st plus one month can land on the
		// 28th, 29th or 30th.
		return result.AddMonths( (int) months ).ToOADate();
	}

	public static object EOMonth( object[] args, Cell parentCell )
	{
		if( args.Length != 2 )
			throw new BuiltInFuncException( String.Format( ResourceStrings.WrongNumberOfArguments, 2 ) );

		object val = FormulaFunctions.CoerceToOADate( args[ 0 ], parentCell );

		if( val is FORMULAERROR )
			return (FORMULAERROR) val;

		object month = FormulaFunctions.CoerceToNumber( args[ 1 ], parentCell );

		if( month is FORMULAERROR )
			return (FORMULAERROR) month;

		// This is the same serial-to-DateTime conversion as in EDate.
		double valD = Convert.ToInt32( val );
		DateTime result;

		if( parentCell.Worksheet.Spreadsheet.Option_1904System )
		{
			result = DateTime.FromOADate( valD + 1462 );  //  add 1462 because of different base year
		}
		else
		{
			if( valD < 60 )
				result = DateTime.FromOADate( valD + 1 );
			else
				result = DateTime.FromOADate( valD );  //  EXCEL bug!!! interprets 1900 as leap year!!
		}

		// If month is a double, Convert.ToInt32 rounds it instead of truncating, so 1.5 becomes 2
		// and 2.5 also becomes 2.
		int month_int = Convert.ToInt32( month );

		// Finds the month's end: go to the first of the start month, add months+1, then step back
		// one day. For example, a mid-January start with 1 month goes to the first of January,
		// then the first of March, then the last day of February.
		DateTime Temp1

			= new DateTime( result.Year, result.Month, 1 );

		Temp1 = Temp1.AddMonths( 1 + month_int );

		// This returns the DateTime itself, not an OLE serial as EDate does.
		return Temp1.AddDays( -1 );
	}

	public static object IfError( object[] args, Cell parentCell )
	{
		if( args.Length != 2 )
			throw new BuiltInFuncException( String.Format( ResourceStrings.WrongNumberOfArguments, 2 ) );

		object val;

		// Tokens are resolved to their value before the test, and other arguments are tested as
		// they are.
		if( args[ 0 ] as OperandToken != null )
			val = ( (OperandToken) args[ 0 ] ).GetValue();
		else
			val = args[ 0 ];

		// An infinite double also counts as an error, as produced by dividing by zero. The
		// fallback argument is returned without being resolved.
		if( val is FORMULAERROR || ( val is Double && double.IsInfinity( (double) val ) ) )
			return args[ 1 ];

		return val;
	}

	public static object CountIfs( object[] args, Cell parentCell )
	{
		if( args.Length < 2 )
			throw new BuiltInFuncException( ResourceStrings.WrongArgumentType );

		// Arguments alternate between range and criterion, so an odd count such as 3 cannot pair
		// up.
		if( args.Length % 2 != 0 )
			throw new BuiltInFuncException( "Number of criteria and range pairs should be equal" );

		// This allows at most 127 range and criterion pairs.
		if( args.Length > 254 )
			throw new BuiltInFuncException( ResourceStrings.NumberOfArgumentsExceedMax );

		int n_criterias = args.Length/2;

		bool[][,] verified = new bool[n_criterias][,];

		// The first range fixes the grid shape that every other range must match. Dimension 0 is
		// taken as width and dimension 1 as height.
		object[,] range = FormulaFunctions.ToArrayValues( args[0] );
		int width = range.GetLength( 0 );
		int height = range.GetLength( 1 );

		//  Iterate over all pairs of crit - range
		for( int k = 0; k < n_criterias; k++ )
		{
			//  Parse one criterion
			object criteriaValue;
			// Even slots hold ranges and odd slots hold criteria, so pair k=1 reads args[2] and
			// args[3].
			object runningArg = FormulaFunctions.GetScalarValue( args[k*2+1] );
			string criteria = FormulaFunctions.ParseCriteria( runningArg, out criteriaValue );

			//  Accumulate a range of values
			range = FormulaFunctions.ToArrayValues( args[k*2] );
			// Any shape mismatch returns #VALUE before anything is counted.
			if( width != range.GetLength( 0 ) || height != range.GetLength( 1 ) )
				return FORMULAERROR.VALUE;

			//  Calc which cell meets this criterion
			bool[,] matches = new bool[width,height];
			for( int row = 0; row < width; row++ )
				for( int col = 0; col < height; col++ )
					if( range[row, col] == null ) matches[row, col] = false;
					else matches[row,col] = FormulaFunctions.MatchesCriteria(
					range[row,col], criteriaValue, criteria );
			verified[k] = matches;
		}

		//  Cell[i,j] should meet all criteria
		uint n_ok = 0;
		// A cell counts only if it matched in every criterion's matrix. For example, matches
		// [T,T,F] and [T,F,T] count 1.
		for( int row = 0; row < width; row++ )
			for( int col = 0; col < height; col++ )
			{
				bool comply = true;
				for( int k = 0; k < n_criterias; k++ )
				{
					if( ! verified[k][row,col] )
					{
						comply = false;
						break;
					}
				}
				if( comply ) n_ok++;
			}

		return Convert.ToDouble( n_ok );
	}

	public static object CountIfsArray( object[] args, Cell parentCell )
	{
		if( args.Length < 2 )
			throw new BuiltInFuncException( ResourceStrings.WrongArgumentType );

		if( args.Length % 2 != 0 )
			throw new BuiltInFuncException( "Number of criteria and range pairs should be equal" );

		if( args.Length > 254 )
			throw new BuiltInFuncException( ResourceStrings.NumberOfArgumentsExceedMax );

		int n_criterias = args.Length/2;

		// Unlike CountIfs, this keeps the parsed criteria and ranges and tests each cell lazily,
		// stopping at that cell's first failing criterion, so no match matrices are built.
		object[][,] ranges = new object[n_criterias][,];
		string[] criterias = new string[n_criterias];
		object[] criteriaValues = new object[n_criterias];

		object[,] range = FormulaFunctions.ToArrayValues( args[0] );
		int width = range.GetLength( 0 );
		int height = range.GetLength( 1 );

		//  Iterate over all pairs of crit - range
		for( int k = 0; k < n_criterias; k++ )
		{
			//  Parse one criterion
			object criteriaValue;
			object runningArg = FormulaFunctions.GetScalarValue( args[k*2+1] );
			// The criteria string and the out value are both stored at index k, which is how the
			// loop below pairs them with ranges[k].
			criterias[k] = FormulaFunctions.ParseCriteria( runningArg, out criteriaValue );
			criteriaValues[k] = criteriaValue;

			//  Accumulate a range of values
			range = FormulaFunctions.ToArrayValues( args[k*2] );
			if( width != range.GetLength( 0 ) || height != range.GetLength( 1 ) )
				return FORMULAERROR.VALUE;
			ranges[k] = range;
		}

		//  Cell[i,j] should meet all criteria
		uint nok = 0;
		for( int i = 0; i < width; i++ )
			for( int j = 0; j < height; j++ )
			{
				bool comp = true;
				for( int k = 0; k < n_criterias; k++ )
				{
					range = ranges[k];
					// A null cell fails immediately, and the loop breaks at the first criterion
					// that fails.
					if( range[i,j] == null || !FormulaFunctions.MatchesCriteria(
						range[i,j], criteriaValues[k], criterias[k] ) )
					{
						comp = false;
						break;
					}
				}
				if( comp ) nok++;
			}

		return Convert.ToDouble( nok );
	}
}
