/*
 * Maps a 1-based pay line id to a display colour. The colours come from a table of 25 packed RGB
 * integers that is built on first use and then kept in a static array.
 */
using UnityEngine;

public class LineGlobalConstants
{
	
	private static Color[] _colors = null;
	
    public static Color GetColorById(int id)
	{
		// Built lazily on the first call; later calls reuse the same array.
		if (_colors == null)
		{
			_colors = new Color[25];
			_colors[0] = ParseColor(65280);
			_colors[1] = ParseColor(16776960);
			_colors[2] = ParseColor(10079232);
			_colors[3] = ParseColor(16724736);
			_colors[4] =  ParseColor(6710937);
			_colors[5] = ParseColor(6750156);
			_colors[6] = ParseColor(6736896);
			_colors[7] = ParseColor(39423);
			_colors[8] =  ParseColor(10040166);
			_colors[9] = ParseColor(13311);
			_colors[10] = ParseColor(10053324);
			_colors[11] = ParseColor(10040115);
			_colors[12] = ParseColor(3368601);
			_colors[13] = ParseColor(16776960);
			_colors[14] =  ParseColor(16750899);
			_colors[15] =  ParseColor(13395660);
			_colors[16] =  ParseColor(39270);
			_colors[17] =  ParseColor(10040268);
			_colors[18] =  ParseColor(6724044);
			_colors[19] =  ParseColor(13395558);
			_colors[20] =  ParseColor(16711680);
			_colors[21] =  ParseColor(52224);
			_colors[22] =  ParseColor(26112);
			_colors[23] =  ParseColor(6697779);
			_colors[24] =  ParseColor(13382553);
		}
		
		// Ids are 1-based: id 1 reads index 0, and ids outside 1 to 25 throw
		// IndexOutOfRangeException.
		return _colors[id - 1];
    }
	
	/// <summary>
	/// Unpacks 0xRRGGBB into channel fractions with full alpha: 0x102030 gives r 16/255, g 32/255
	/// and b 48/255. The red byte is not masked, so inputs must stay within 24 bits.
	/// </summary>
	private static Color ParseColor(int colorValue)
	{
		
		Color color;
		color = new Color();
        color.a = 1.0f;
        int value = colorValue >> 16;
        color.r = value / 255f;
        value = (colorValue >> 8) & 0xFF;
        color.g = value / 255f;
        value = colorValue & 0xFF;
        color.b = value / 255f;

		return color;
	}
	
    
}
