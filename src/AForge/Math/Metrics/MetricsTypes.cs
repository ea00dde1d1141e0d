/*
 * Declares contracts that score two double vectors by distance or similarity.
 */
namespace AForge.Math.Metrics
{
    public interface IDistance
    {
        double GetDistance(double[] p, double[] q);
    }

    public interface ISimilarity
    {
        double GetSimilarityScore(double[] p, double[] q);
    }
}
