/*
 * Declares a seedable random generator contract with mean and variance.
 */
namespace AForge.Math.Random
{
    public interface IRandomNumberGenerator
    {
        float Mean { get; }

        float Variance { get; }

        float Next();

        void SetSeed(int seed);
    }
}
