/*
 * Builds fractal noise by summing octaves of Unity Perlin noise, each at a higher frequency and
 * lower weight. It divides by the total weight so the sum stays in [0,1]. It can then fold the
 * result into ridges, invert it, and raise it to a power, in that order.
 */
using UnityEngine;

public class FractionalBrownianMotion
{
	public static float Sample(float x, float y, 
	                                    float scale=1.0f,
	                                    int octaves=8,
	                                    float persistence=0.50f,
	                                    float lacunarity=2.0f,
	                                    bool absoluteValue=false,
	                                    bool invert=false, 
	                                    float power=1.0f)
	{
		float total = 0.0f;
        float normalization = 0;
        float frequency = scale;
        float gain = 1.0f;

        for (int i = 0; i < octaves; i++)
        {
            // The clamp keeps each octave in [0,1], so the weighted average below stays in that
            // range too.
            total += Mathf.Clamp(Mathf.PerlinNoise(x * frequency, y * frequency),0,1) * gain;
            normalization += gain;
            gain *= persistence;
            frequency *= lacunarity;
        }

    	// With two octaves and persistence 0.5 the weights are 1 and 0.5, so normalization is 1.5.
    	// With zero octaves the division is 0/0 and yields NaN.
    	total /= normalization;

	    if(absoluteValue) {
	    	// Folds the value around 0.5: 0.5 maps to 0, while 0 and 1 both map to 1.
	    	total = Mathf.Abs((total * 2.0f) - 1.0f);
	    }

	    if(invert) {
	    	total = 1.0f - total;
	    }

	    if(power != 1.0f) {
	    	total = Mathf.Pow( total, power );
	    }

	    return total;
	}
}
