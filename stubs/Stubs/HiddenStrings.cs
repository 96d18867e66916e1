// Stand-in for the obfuscated build's hidden-string call. It decodes nothing and holds no hidden
// text: each id gives a short token made from the id alone, so equal ids give equal strings and
// different ids different ones.
namespace T4Z5gNh0mLbRJkEKyW
{
    public static class P8b2KaMNcyT0a3a8R9
    {
        public static string RRcHySuDrN(int id)
        {
            return "#" + id;
        }
    }
}
