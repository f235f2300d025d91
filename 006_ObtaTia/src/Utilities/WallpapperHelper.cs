/*
 * Turns a wallpaper category name into its localized display text. It maps each of eighteen known
 * Chinese category names to its own resource key and reads that key through LocalizedStrings.
 */
using System.Text;
using Windows.Storage;
using Windows.Storage.Streams;

namespace ObtaTia.Utilities {
    public class WallpapperHelper {
        #region Public method

        /// <summary>
        /// Matching is exact and covers the whole string. For example, "风景" returns the text for
        /// its own key, while "风景 " with a trailing space falls to the default.
        /// </summary>
        public static string GetCategoriesLocalString(string categoryName) {
            switch(categoryName) {
                case "美女": return LocalizedStrings.GetString("Wallpapper_Category_u7f8eu5973");
                case "情感": return LocalizedStrings.GetString("Wallpapper_Category_u60c5u611f");
                case "风景": return LocalizedStrings.GetString("Wallpapper_Category_u98ceu666f");
                case "动漫": return LocalizedStrings.GetString("Wallpapper_Category_u52a8u6f2b");
                case "文字": return LocalizedStrings.GetString("Wallpapper_Category_u6587u5b57");
                case "明星": return LocalizedStrings.GetString("Wallpapper_Category_u660eu661f");
                case "城市": return LocalizedStrings.GetString("Wallpapper_Category_u57ceu5e02");
                case "视觉": return LocalizedStrings.GetString("Wallpapper_Category_u89c6u89c9");
                case "设计": return LocalizedStrings.GetString("Wallpapper_Category_u8bbeu8ba1");
                case "物语": return LocalizedStrings.GetString("Wallpapper_Category_u7269u8bed");
                case "其他": return LocalizedStrings.GetString("Wallpapper_Category_u5176u4ed6");
                case "机械": return LocalizedStrings.GetString("Wallpapper_Category_u673au68b0");
                case "男人": return LocalizedStrings.GetString("Wallpapper_Category_u7537u4eba");
                case "动物": return LocalizedStrings.GetString("Wallpapper_Category_u52a8u7269");
                case "游戏": return LocalizedStrings.GetString("Wallpapper_Category_u6e38u620f");
                case "艺术": return LocalizedStrings.GetString("Wallpapper_Category_u827au672f");
                case "运动": return LocalizedStrings.GetString("Wallpapper_Category_u8fd0u52a8");
                case "影视": return LocalizedStrings.GetString("Wallpapper_Category_u5f71u89c6");
                // Unknown names and a null argument, which a C# string switch sends to default,
                // get the same key as the "美女" case, so unrecognised input is shown as that
                // category.
                default: return LocalizedStrings.GetString("Wallpapper_Category_u7f8eu5973");
            }
        }
        #endregion

    }
}
