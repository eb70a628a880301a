// Stand-in for DiversityLib, a helper library that is not served here.
namespace DiversityLib
{
    public static class DiversityLib
    {
        public static float OneMinus(float value)
        {
            return 1 - value;
        }
    }
}
