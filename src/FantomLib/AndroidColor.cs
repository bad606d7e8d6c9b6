using UnityEngine;

namespace FantomLib {
    /// <summary>
    /// Static easier access to default android colors.
    /// Each value is packed as 0xAARRGGBB. unchecked lets values with alpha FF become negative
    /// ints; for example, WHITE is -1 and TRANSPARENT is 0.
    /// </summary>
    public static class AndroidColor {
        // Values from http://developer.android.com/reference/android/graphics/Color.html#constants

        public const int BLACK = unchecked((int)0xFF000000);
        public const int BLUE = unchecked((int)0xFF0000FF);
        public const int CYAN = unchecked((int)0xFF00FFFF);
        public const int DKGRAY = unchecked((int)0xFF444444);
        public const int GRAY = unchecked((int)0xFF888888);
        public const int GREEN = unchecked((int)0xFF00FF00);
        public const int LTGRAY = unchecked((int)0xFFCCCCCC);
        public const int MAGENTA = unchecked((int)0xFFFF00FF);
        public const int RED = unchecked((int)0xFFFF0000);
        public const int TRANSPARENT = unchecked((int)0x00000000);
        public const int WHITE = unchecked((int)0xFFFFFFFF);
        public const int YELLOW = unchecked((int)0xFFFFFF00);
    }
}
