/*
 * Public int fields for one eye's iris and pupil centers and diameters, plus an occlusion
 * percentage.
 */
namespace AlraTo.Client.Entities
{
    public class ResultEyeInfo
    {
        public int iris_center_x;
        public int iris_center_y;
        public int iris_diameter;

        public int pupil_center_x;
        public int pupil_center_y;
        public int pupil_diameter;

        public int percent_occlusion;
    }
}
