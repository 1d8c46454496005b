/*
 * Holds one-character string constants, grouped under the icon font family whose glyphs they name.
 * Each one shows its icon only when it is drawn in that font.
 */
namespace QuoteTest.Components.Utilities
{
    public static class IconUtil
    {
        public static class MaterialFontFamily
        {
            public const string CheckmarkIcon = "\U0000f12c";
            public const string CloseButtonIcon = "\U0000f156";
            public const string PlusIcon = "\U0000f415";
            public const string PlusCircleIcon = "\U0000f417";
            public const string ArrowCollapse = "\U0000f615";
            public const string ArrowExpand = "\U0000f616";
        }
    }
}
