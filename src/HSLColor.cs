/*
 * Converts a Unity Color to hue in degrees [0, 360) and saturation and luminosity in 0 to 1, and
 * back again. Both directions pass channels through integers 0 to 255 by truncation, so a round
 * trip can lose a step per channel, and GetColor always returns alpha 1.
 */
using UnityEngine;
using System;

/// <summary>
/// Hue, Saturation, Luminosity color
/// </summary>
public class HSLColor
{
	public double Hue;
	public double Saturation;
	public double Luminosity;

	public HSLColor( Color color )
	{
		// Truncates rather than rounds; for example, 0.999 becomes 254.
		int r = (int)(color.r * 255.0f);
		int g = (int)(color.g * 255.0f);
		int b = (int)(color.b * 255.0f);
		RGBToHSL( r, g, b, out Hue, out Saturation, out Luminosity );
	}

	private void RGBToHSL( int r, int g, int b, out double h, out double s, out double l )
	{
		// Convert RGB to a 0.0 to 1.0 range.
		double double_r = r / 255.0;
		double double_g = g / 255.0;
		double double_b = b / 255.0;

		// Get the maximum and minimum RGB components.
		double max = double_r;
		if( max < double_g ) max = double_g;
		if( max < double_b ) max = double_b;

		double min = double_r;
		if( min > double_g ) min = double_g;
		if( min > double_b ) min = double_b;

		double diff = max - min;
		l = ( max + min ) / 2;
		// The colour is grey when max and min nearly match, so saturation and hue are 0.
		if( Math.Abs( diff ) < 0.00001 )
		{
			s = 0;
			h = 0;  // H is really undefined.
		}
		else
		{
			if( l <= 0.5 ) s = diff / ( max + min );
			else s = diff / ( 2 - max - min );

			double r_dist = ( max - double_r ) / diff;
			double g_dist = ( max - double_g ) / diff;
			double b_dist = ( max - double_b ) / diff;

			// The hue sector is chosen by the largest channel, centred on 0 for red, 2 for green
			// or 4 for blue before scaling by 60. Pure red gives 1 - 1 = 0.
			if( double_r == max ) h = b_dist - g_dist;
			else if( double_g == max ) h = 2 + r_dist - b_dist;
			else h = 4 + g_dist - r_dist;

			h = h * 60;
			if( h < 0 ) h += 360;
		}
	}

	public Color GetColor()
	{
		int r = 0;
		int g = 0;
		int b = 0;

		HSLtoRGB( Hue, Saturation, Luminosity, out r, out g, out b );

		Color color = new Color( ( ( float )r / 255.0f ), ( ( float )g / 255.0f ), ( ( float )b / 255.0f ), 1.0f);

		return color;
	}

	private void HSLtoRGB( double h, double s, double l, out int r, out int g, out int b )
	{
		double p2;

		// p2 and p1 bound the channel range. For example, h 0, s 1 and l 0.5 give p2 = 1 and p1 =
		// 0, so red is 1, green 0 and blue 0.
		if( l <= 0.5 ) p2 = l * ( 1 + s );
		else p2 = l + s - l * s;

		double p1 = 2 * l - p2;
		double double_r, double_g, double_b;
		if( s == 0 )
		{
			double_r = l;
			double_g = l;
			double_b = l;
		}
		else
		{
			double_r = QqhToRgb( p1, p2, h + 120 );
			double_g = QqhToRgb( p1, p2, h );
			double_b = QqhToRgb( p1, p2, h - 120 );
		}

		// convert RGB to the 0 to 255 range
		r = (int)( double_r * 255.0 );
		g = (int)( double_g * 255.0 );
		b = (int)( double_b * 255.0 );
	}

	/// <summary>
	/// Wraps the hue once into range. The value then rises from q1 to q2 over 0 to 60, holds q2
	/// until 180, falls back to q1 by 240, and stays at q1 after that.
	/// </summary>
	private static double QqhToRgb( double q1, double q2, double hue )
	{
		if( hue > 360 ) hue -= 360;
		else if( hue < 0 ) hue += 360;

		if( hue < 60 ) return q1 + ( q2 - q1 ) * hue / 60;
		if( hue < 180 ) return q2;
		if( hue < 240 ) return q1 + ( q2 - q1 ) * ( 240 - hue ) / 60;

		return q1;
	}
}
