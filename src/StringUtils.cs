/*
 * Formats numbers for display: seconds become a zero-padded HH:MM:SS timer, and strings are split
 * into fixed-size groups counted from the right. Both methods share one static StringBuilder and
 * reset its length before use.
 */
using System.Text;
using UnityEngine;

public class StringUtils
{
	private static StringBuilder _builder = new StringBuilder();
	
	public static string GetStandardTimerValue(int secondsAmount)
	{
		// Example: 3725 gives seconds 5, minutes 62, minutesLeft 2 and hours 1, so the result is
		// "01:02:05"; hours are not capped and can print more than two digits.
		int seconds = secondsAmount % 60;
		int minutes = Mathf.FloorToInt((secondsAmount - seconds) / 60);
		
		int minutesLeft = minutes % 60;
		int hours = Mathf.FloorToInt(minutes / 60);
		
		_builder.Length = 0;
		
		if(hours < 10) _builder.Append("0");
		_builder.Append(hours);
		_builder.Append(":");
		if(minutesLeft < 10) _builder.Append("0");
		_builder.Append(minutesLeft);
		_builder.Append(":");
		if(seconds < 10) _builder.Append("0");
		_builder.Append(seconds);
		
		return _builder.ToString();
	}
	
	public static string GetStringWithSeparator(string sourceString, int charsInBlock = 3, string separator = " ")
	{
		_builder.Length = 0;
		
		// The counter starts partway so the groups line up with the end of the string. With blocks
		// of 3, "1234567" starts at 2 and gives "1 234 567", while a length divisible by 3 starts
		// at 0 and gets no leading separator.
		int separatorStep = charsInBlock - (sourceString.Length % charsInBlock);
		
		if(separatorStep == charsInBlock) separatorStep = 0;
		
		for(int i = 0; i < sourceString.Length; ++i)
		{
			if(separatorStep == charsInBlock)
			{
				_builder.Append(separator);
				separatorStep = 0;
			}
			
			_builder.Append(sourceString[i]);
			++separatorStep;
		}
		
		return _builder.ToString();
	}
	
	public static string GetStringWithSeparator(double sourceDouble, int charsInBlock = 3, string separator = " ")
	{
		// The whole default string form is grouped, sign included, so -1234 gives "-1 234".
		return GetStringWithSeparator(sourceDouble + string.Empty, charsInBlock, separator);
	}
}
