using System;

namespace QUAVANIA.Views.Gantt
{
	/// <summary>
	/// 	<para>Represents a time interval.</para>
	/// </summary>
	[Serializable]
	public struct DateTimeInterval : ICloneable, IFormattable
	{
		/// <summary>
		/// 	<para>Initializes a new instance of the <see cref="DateTimeInterval"/> struct.</para>
		/// </summary>
		/// <param name="startTime">The start time to use for the struct.</param>
		/// <param name="endTime">The end time to use for the struct.</param>
		public DateTimeInterval(DateTime startTime, DateTime endTime)
		{
			// Reversed bounds are swapped rather than rejected, so the stored duration is never
			// negative; End always comes out as the later of the two times.
			if (endTime < startTime)
			{
				_start = endTime;
				_duration = startTime - endTime;
			}
			else
			{
				_start = startTime;
				_duration = endTime - startTime;
			}
		}

		/// <summary>
		/// 	<para>Initializes a new instance of the <see cref="DateTimeInterval"/> struct.</para>
		/// </summary>
		/// <param name="startTime">The start time to use for the interval </param>
		/// <param name="duration">The duration of the interval. Must not be negative.</param>
		public DateTimeInterval(DateTime startTime, TimeSpan duration)
		{
			// A negative duration would make End fall before Start and break Overlaps and
			// Contains, so it is rejected here instead of being normalised.
			if (duration.Ticks < 0)
				throw new ArgumentOutOfRangeException("duration", "duration must not be negative");
			_start = startTime;
			_duration = duration;
		}

		/// <summary>
		/// 	<para>Creates a new object that is a copy of the current instance.</para>
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public object Clone()
		{
			// The struct is copied on assignment anyway; Clone only boxes a copy to satisfy
			// ICloneable.
			return new DateTimeInterval(_start, _duration);
		}

		/// <summary>
		/// 	<para>Gets or sets the start time.</para>
		/// </summary>
		/// <remarks>This method does not modify the duration of the interval.</remarks>
		public DateTime Start
		{
			get { return _start; }
			// Moving Start shifts End by the same amount, because End is derived from the start
			// plus the duration.
			set { _start = value; }
		}

		/// <summary>
		/// 	<para>Gets the end time.</para>
		/// </summary>
		public DateTime End
		{
			// Computed, not stored: a start near DateTime.MaxValue plus a large duration throws
			// ArgumentOutOfRangeException here rather than when it is set.
			get { return _start + _duration; }
		}

		/// <summary>
		/// 	<para>Sets the start time and the end time.</para>
		/// </summary>
		/// <param name="startTime">The new start time.</param>
		/// <param name="endTime">The new end time.</param>
		public void SetInterval(DateTime startTime, DateTime endTime)
		{
			// Routed through the duration overload so that both setters share one assignment path
			// and one non-negative check.
			if (endTime < startTime)
				SetInterval(endTime, startTime - endTime);
			else
				SetInterval(startTime, endTime - startTime);
		}

		/// <summary>
		/// 	<para>Sets the start time and the duration.</para>
		/// </summary>
		/// <param name="startTime">The new start time.</param>
		/// <param name="duration">The new duration. Must not be negative</param>
		public void SetInterval(DateTime startTime, TimeSpan duration)
		{
			if (duration.Ticks < 0)
				throw new ArgumentOutOfRangeException("duration", "duration must not be negative");
			_start = startTime;
			_duration = duration;
		}

		/// <summary>
		/// 	<para> Gets or sets the duration of the interval.</para>
		/// </summary>
		/// <remarks>This method does not modify the start time.</remarks>
		public TimeSpan Duration
		{
			get { return _duration; }
			// Going through SetInterval keeps the non-negative duration rule for assignments made
			// through the property.
			set { SetInterval(_start, value); }
		}

		/// <summary>
		/// 	<para>Determines whether or not this instance and a specified object
		/// 	represent the same interval.</para>
		/// </summary>
		/// <param name="obj">The object to compare to this instance.</param>
		/// <returns><see langword="true"/> if <paramref name="obj"/> is a <see cref="DateTimeInterval"/>
		/// 	and its value is equal to this instance; otherwise, <see langword="false"/>.</returns>
		public override bool Equals(object obj)
		{
			if (!(obj is DateTimeInterval))
				return false;
			DateTimeInterval interval = (DateTimeInterval)obj;
			return (_start == interval._start) && (_duration == interval._duration);
		}

		/// <summary>
		/// 	<para>Returns the hash code for this instance.</para>
		/// </summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		public override int GetHashCode()
		{
			// Summing hashes means equal intervals always hash equally, while distinct intervals
			// may collide.
			return _start.GetHashCode() + _duration.GetHashCode();
		}

		/// <summary>
		/// 	<para> Represents a single interval to include all overlapping intervals.</para>
		/// </summary>
		/// <param name="interval">A <see cref="DateTimeInterval"/> structure.</param>
		public void Union(DateTimeInterval interval)
		{
			// The old end is captured before _start is moved, because End depends on _start and
			// would shift otherwise.
			DateTime end = this.End;

			if (interval._start < _start)
				_start = interval._start;

			if (interval.End > end)
				end = interval.End;

			// The result spans both inputs even when they do not overlap; for example, 9:00-10:00
			// joined with 12:00-13:00 gives 9:00-13:00, gap included.
			_duration = end - _start;
		}

		/// <summary>
		/// 	<para>Determines if this interval overlaps another.</para>
		/// </summary>
		/// <param name="interval">A <see cref="DateTimeInterval"/> structure.</param>
		/// <returns><see langword="true"/> if the intervals overlap; otherwise, <see langword="false"/>.</returns>
		public bool Overlaps(DateTimeInterval interval)
		{
			// The bounds are inclusive, so intervals that only touch, such as 9:00-10:00 and
			// 10:00-11:00, count as overlapping.
			return (interval._start <= End) && (interval.End >= _start);
		}

		/// <summary>
		/// 	<para>Determines if this interval contains a specified interval.</para>
		/// </summary>
		/// <param name="interval">A <see cref="DateTimeInterval"/> structure.</param>
		/// <returns><see langword="true"/> if the specified interval is entirely contained within
		/// 	this interval; otherwise, <see langword="false"/>.</returns>
		public bool Contains(DateTimeInterval interval)
		{
			// Both ends are tested inclusively, so an interval counts as containing itself.
			return Contains(interval._start) && Contains(interval.End);
		}

		/// <summary>
		/// 	<para>Determines if this interval contains a specified point.</para>
		/// </summary>
		/// <param name="time">A <see cref="DateTime"/> structure.</param>
		/// <returns><see langword="true"/> if this interval contains the specified point; otherwise, <see langword="false"/>.</returns>
		public bool Contains(DateTime time)
		{
			// A zero-length interval contains exactly one point, its start.
			return (_start <= time) && (End >= time);
		}

		/// <summary>
		/// 	<para>Indicates whether two intervals are equal.</para>
		/// </summary>
		/// <param name="interval1">The first interval.</param>
		/// <param name="interval2">The second interval</param>
		/// <returns><see langword="true"/> if <paramref name="interval1"/> and
		/// 	<paramref name="interval2"/> are equal; otherwise, <see langword="false"/>.</returns>
		public static bool operator ==(DateTimeInterval interval1, DateTimeInterval interval2)
		{
			return interval1.Equals(interval2);
		}

		/// <summary>
		/// 	<para>Indicates whether two intervals are not equal.</para>
		/// </summary>
		/// <param name="interval1">The first interval.</param>
		/// <param name="interval2">The second interval</param>
		/// <returns><see langword="true"/> if <paramref name="interval1"/> and
		/// 	<paramref name="interval2"/> are not equal; otherwise, <see langword="false"/>.</returns>
		public static bool operator !=(DateTimeInterval interval1, DateTimeInterval interval2)
		{
			return !interval1.Equals(interval2);
		}

		/// <summary>
		/// 	<para>Represents an empty time interval.</para>
		/// </summary>
		public static readonly DateTimeInterval Empty = new DateTimeInterval(DateTime.MinValue, TimeSpan.Zero);

		/// <summary>
		/// 	<para>Determines if the specified interval is empty.</para>
		/// </summary>
		/// <returns><see langword="true"/> if the interval is empty; otherwise, <see langword="false"/>.</returns>
		public bool IsEmpty()
		{
			// Only the Empty sentinel matches; a zero duration at any other start is not empty.
			return (_start == DateTime.MinValue) && (_duration.Ticks == 0);
		}
		
		/// <summary>
		/// 	<para>Returns a string that represents the current interval.</para>
		/// </summary>
		/// <returns>A string that represents the current interval.</returns>
		/// <remarks><p>It's equivalent to calling <see cref="ToString(string,IFormatProvider)"/> with
		/// 	<b>null</b> as <see cref="IFormatProvider"/> and <b>null</b> as <see cref="string"/>.</p></remarks>
		public override string ToString()
		{
			return ToString(null, null);
		}

		/// <summary>
		/// 	<para>Returns a string that represents the current interval.</para>
		/// </summary>
		/// <param name="format">A Format string.
		/// </param>
		/// <returns>A string that represents the current interval.</returns>
		/// <remarks>
		/// 	<para>Possible values for the <paramref name="format"/> parameter are:</para>
		/// 	<para><b>null</b> or empty for displaying the Start time and the End time separated by a -&gt; marker.</para>
		/// 	<para><c>s</c> or <c>S</c> for displaying the Start time only. Any following characters are used as the DateTime format.</para>
		/// 	<para><c>e</c> or <c>E</c> for displaying the End time only. Any following characters are used as the DateTime format.</para>
		/// 	<para><c>d</c> or  <c>D</c> for displaying the Duration only. The string is formatted with the default TimeSpan format</para>
		/// 	<para>With any other first character, the following characters are used as the DateTime format for both the Start time and the End time.</para>
		/// </remarks>
		public string ToString(string format)
		{
			return ToString(format, null);
		}

		/// <summary>
		/// 	<para>Returns a string that represents the current interval.</para>
		/// </summary>
		/// <param name="formatProvider">An <see cref="IFormatProvider"/> used to provide the format information.</param>
		/// <returns>A string that represents the current interval.</returns>
		/// <remarks><p>The <paramref name="formatProvider"/> parameter may be one of the following:</p>
		/// 	<list type="bullet">
		/// 		<item>DateTimeFormatInfo</item>
		/// 		<item>CultureInfo</item>
		/// 	</list>
		/// 	<para>Or an object implementing the <see cref="IFormatProvider"/> interface to return a valid DateTimeFormatInfo object.</para>
		/// 	<para>It's equivalent to calling <see cref="ToString(string,IFormatProvider)"/> with
		/// 	the format parameter set to <b>null</b>.</para></remarks>
		public string ToString(IFormatProvider formatProvider)
		{
			return ToString(null, formatProvider);
		}

		/// <summary>
		/// 	<para>Returns a string that represents the current interval.</para>
		/// </summary>
		/// <param name="format">A Format string.
		/// </param>
		/// <param name="formatProvider">An <see cref="IFormatProvider"/> used to provide the format information.</param>
		/// <returns>A string that represents the current interval.</returns>
		/// <remarks>
		/// 	<para>See <see cref="ToString(String)"/> for details of the legal values for the <paramref name="format"/> parameter.</para>
		/// 	<para>See <see cref="ToString(IFormatProvider)"/> for details of the legal values for the <paramref name="formatProvider"/>
		/// 	parameter.</para>
		/// </remarks>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			// A null or empty format gives "start -> end" using each value's default format for
			// the provider.
			if (format == null || format.Length == 0)
				return string.Format(formatProvider, "{0} -> {1}", _start, End);
			char firstChar = format[0];
			// Everything after the first character becomes a DateTime format; "sHH:mm" becomes
			// "{0:HH:mm}" applied to the start.
			string moreFormat = format.Substring(1);

			string standardFormat;
			switch (firstChar)
			{
				case 'D':
				case 'd':
					// Any characters after 'd' are ignored; the duration always uses the default
					// TimeSpan format.
					return string.Format(formatProvider, "{0}", Duration);

				case 'E':
				case 'e':
					standardFormat = moreFormat.Length == 0 ? "{0}" : "{0:" + moreFormat + "}";
					return string.Format(formatProvider, standardFormat, End);

				case 'S':
				case 's':
					standardFormat = moreFormat.Length == 0 ? "{0}" : "{0:" + moreFormat + "}";
					return string.Format(formatProvider, standardFormat, _start);
			}
			// For any other first character, that character itself is dropped and only the
			// remainder is used, so "xyyyy" formats both ends with "yyyy".
			standardFormat = moreFormat.Length == 0 ? "{0} -> {1}" : "{0:" + moreFormat + "} -> {1:" + moreFormat + "}";
			return string.Format(formatProvider, standardFormat, _start, End);
		}

		private DateTime _start;
		private TimeSpan _duration;
	}
}
