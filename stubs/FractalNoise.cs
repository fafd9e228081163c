// Stand-in for the outside noise package's FractalNoise class (not served by any registry);
// written from its callers, the terrain generators, which scale its result by 100 for heights and
// take it as 0..1 for blend maps.

/// <summary>
/// Fractal sums of Perlin noise. The hybrid multifractal weights each octave by the signal of the
/// octaves before it, so valleys stay smooth and peaks get rough.
/// </summary>
public class FractalNoise
{
    private readonly Perlin noise;
    private readonly float lacunarity;
    private readonly float octaves;
    private readonly float[] exponents;

    public FractalNoise(float inH, float inLacunarity, float inOctaves, Perlin noise)
    {
        lacunarity = inLacunarity;
        octaves = inOctaves;
        this.noise = noise ?? new Perlin();
        // Spectral weight of each octave: frequency^-H, the frequency growing by lacunarity.
        exponents = new float[(int) octaves + 2];
        float frequency = 1;
        for (int i = 0; i < exponents.Length; i++)
        {
            exponents[i] = (float) System.Math.Pow(frequency, -inH);
            frequency *= lacunarity;
        }
    }

    public float HybridMultifractal(float x, float y, float offset)
    {
        // The third coordinate is fixed off the lattice so a 2-D sample is never forced to 0.
        const float z = 0.5f;
        float result = (noise.Noise(x, y, z) + offset) * exponents[0];
        float weight = result;
        x *= lacunarity;
        y *= lacunarity;
        int i = 1;
        for (; i < (int) octaves; i++)
        {
            if (weight > 1)
                weight = 1;
            float signal = (noise.Noise(x, y, z) + offset) * exponents[i];
            result += weight * signal;
            weight *= signal;
            x *= lacunarity;
            y *= lacunarity;
        }
        // The fractional part of octaves adds a last octave at that share.
        float remainder = octaves - (int) octaves;
        if (remainder > 0)
            result += remainder * noise.Noise(x, y, z) * exponents[i];
        return result;
    }
}
