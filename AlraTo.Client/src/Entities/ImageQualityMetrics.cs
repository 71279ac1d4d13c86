/*
 * Iris image quality results: usable area, score and a pass flag. The only constructor sets all
 * three, and the public setters can still change them.
 */
using Newtonsoft.Json;
namespace AlraTo.Client.Entities
{
    public class ImageQualityMetrics
    {
        public ImageQualityMetrics(double usableIrisArea, double qualityScore, bool qualityOk)
        {
            this.UsableIrisArea = usableIrisArea;
            this.QualityScore = qualityScore;
            this.QualityOk = qualityOk;
        }

        public double UsableIrisArea { get; set; }
        public double QualityScore { get; set; }
        public bool QualityOk { get; set; }
    }
}
