using Windows.ApplicationModel.Resources;

namespace ObtaTia
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings
    {
        private static ResourceLoader loader = new ResourceLoader();

        /// <summary>
        /// 提供了对本地化资源的访问。
        /// </summary>
        /// <param name="resource">“资源标识符”</param>
        /// <returns>字符串</returns>
        public static string GetString(string resource)
        {
            return loader.GetString(resource);
        }

        public static string GetStringForUri(System.Uri uri)
        {
            return loader.GetStringForUri(uri);
        }
    }
}
