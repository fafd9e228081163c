// Stand-in for the outside noise package's Perlin class (not served by any registry); written from
// its callers: the terrain generators hand it to FractalNoise and TeslaCoil jitters its arc with it.
using System;

/// <summary>
/// Three-dimensional gradient noise. Smooth, about -1..1, and 0 on every integer lattice point.
/// </summary>
public class Perlin
{
    private const int Size = 256;
    private readonly int[] perm = new int[Size * 2];
    private readonly float[] grad = new float[Size * 3];

    public Perlin() : this(Environment.TickCount)
    {
    }

    public Perlin(int seed)
    {
        var random = new Random(seed);
        for (int i = 0; i < Size; i++)
        {
            perm[i] = i;
            // A random unit gradient per lattice hash, picked inside the unit ball and normalised.
            float x, y, z, len;
            do
            {
                x = (float) (random.NextDouble() * 2 - 1);
                y = (float) (random.NextDouble() * 2 - 1);
                z = (float) (random.NextDouble() * 2 - 1);
                len = x * x + y * y + z * z;
            } while (len > 1 || len < 0.01f);
            len = (float) Math.Sqrt(len);
            grad[i * 3] = x / len;
            grad[i * 3 + 1] = y / len;
            grad[i * 3 + 2] = z / len;
        }
        for (int i = Size - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            int t = perm[i];
            perm[i] = perm[j];
            perm[j] = t;
        }
        for (int i = 0; i < Size; i++)
            perm[Size + i] = perm[i];
    }

    public float Noise(float x, float y, float z)
    {
        int x0 = (int) Math.Floor(x), y0 = (int) Math.Floor(y), z0 = (int) Math.Floor(z);
        float fx = x - x0, fy = y - y0, fz = z - z0;
        int xi = x0 & (Size - 1), yi = y0 & (Size - 1), zi = z0 & (Size - 1);
        float u = Fade(fx), v = Fade(fy), w = Fade(fz);

        float n000 = Dot(xi, yi, zi, fx, fy, fz);
        float n100 = Dot(xi + 1, yi, zi, fx - 1, fy, fz);
        float n010 = Dot(xi, yi + 1, zi, fx, fy - 1, fz);
        float n110 = Dot(xi + 1, yi + 1, zi, fx - 1, fy - 1, fz);
        float n001 = Dot(xi, yi, zi + 1, fx, fy, fz - 1);
        float n101 = Dot(xi + 1, yi, zi + 1, fx - 1, fy, fz - 1);
        float n011 = Dot(xi, yi + 1, zi + 1, fx, fy - 1, fz - 1);
        float n111 = Dot(xi + 1, yi + 1, zi + 1, fx - 1, fy - 1, fz - 1);

        float nx00 = Lerp(u, n000, n100), nx10 = Lerp(u, n010, n110);
        float nx01 = Lerp(u, n001, n101), nx11 = Lerp(u, n011, n111);
        float nxy0 = Lerp(v, nx00, nx10), nxy1 = Lerp(v, nx01, nx11);
        // Unit gradients keep the raw sum within about -0.75..0.75; the factor brings it near -1..1.
        return Lerp(w, nxy0, nxy1) * 1.35f;
    }

    private float Dot(int xi, int yi, int zi, float dx, float dy, float dz)
    {
        int g = perm[perm[perm[xi & (Size - 1)] + (yi & (Size - 1))] + (zi & (Size - 1))] * 3;
        return grad[g] * dx + grad[g + 1] * dy + grad[g + 2] * dz;
    }

    private static float Fade(float t)
    {
        return t * t * t * (t * (t * 6 - 15) + 10);
    }

    private static float Lerp(float t, float a, float b)
    {
        return a + t * (b - a);
    }
}
