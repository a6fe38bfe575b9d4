// Stand-in for the helper that reveals the product's hidden strings (InfoModule calls it).
// By project rule nothing hidden is decoded: it returns an empty string for every id.
namespace j5wkyNJoEQPLa8Rspw
{
    public static class HRi1oSK7k1NQfXUmwB
    {
        public static string jaF3pdf1Vb(int id)
        {
            return string.Empty;
        }
    }
}
