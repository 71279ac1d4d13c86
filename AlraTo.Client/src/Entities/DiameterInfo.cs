/*
 * Per-eye iris and pupil diameters as ints. ToString writes them as name:value pairs, e.g.
 * "leftIrisDiameter:11,leftPupilDiameter:4,rightIrisDiameter:11,rightPupilDiameter:4".
 */
namespace AlraTo.Client.Entities
{
    public class DiameterInfo
    {
        /// <summary>
        /// 左目の虹彩径
        /// </summary>
        public int LeftIris { get; set; }
        /// <summary>
        /// 左目の瞳孔径
        /// </summary>
        public int LeftPupil { get; set; }
        /// <summary>
        /// 右目の虹彩径
        /// </summary>
        public int RightIris { get; set; }
        /// <summary>
        /// 右目の瞳孔径
        /// </summary>
        public int RightPupil { get; set; }

        public override string ToString()
        {
            return string.Format("leftIrisDiameter:{0},leftPupilDiameter:{1},rightIrisDiameter:{2},rightPupilDiameter:{3}",
                LeftIris, LeftPupil, RightIris, RightPupil);
        }

    }
}
