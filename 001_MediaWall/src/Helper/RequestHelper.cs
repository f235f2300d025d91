/*
 * Fetches wallpaper and category lists by POSTing to URLs built by UrlHelper, deserializing the
 * reply into CommonModel and returning the list in its res field. GetWallpapers also sends the
 * paging form body; GetCategoryies sends no body. Both return null instead of throwing when the
 * status is not 200, the parsed model is null, or any exception occurs, which is logged under TAG.
 */
using MediaWall.Models;
using Shared.BaseClass;
using Shared.Utilities;
using System;
using System.Collections.Generic;

using Windows.Web.Http;
namespace MediaWall.Helper
{
    public static class RequestHelper
    {
        private const string TAG = "WallRequestHelper";

        /// <summary>
        /// Grabs the latest wallpapers.
        /// </summary>
        /// <param name="categoryid">if you want a specific category then fill this input.</param>
        /// <returns>JSON refelected object containing latest wallpapers. Null if a problem occured.</returns>
        public static async System.Threading.Tasks.Task<List<WallpaperModel>> GetWallpapers(int RequestTimes, int ItemCount , bool allowAdult,string categoryid = null)
        {
            // RequestTimes acts as a 1-based page number and ItemCount as the page size;
            // UrlHelper.GetLatestWallpaperContent turns them into first, skip and limit fields.
            try
            {
                string uri = UrlHelper.GetLatestWallpaperUrl(categoryid);

                HttpClient client = new HttpClient();
                var stringContent = UrlHelper.GetLatestWallpaperContent(RequestTimes, ItemCount, allowAdult);
                var response = await client.PostAsync(new Uri(uri), stringContent);

                // Only status 200 counts as success; other 2xx codes fall through to the null
                // return.
                if (response.IsSuccessStatusCode && ((int)response.StatusCode == 200))
                {
                    CommonModel model = JsonSerializer.ReadToObject<CommonModel>(response.Content.ToString());

                    if (model != null)
                    {
                        // If the reply has no res, this access throws and the catch returns null.
                        return model.res.wallpaper;
                    }
                }

                return null;
            }
            catch (Exception)
            {
                Logger.E(TAG, "GetWallpapers got an exception...");
                return null;
            }            
        }

        /// <summary>
        /// Uses the POST form of the category URL, which has no query string, and fails in the same
        /// ways as GetWallpapers.
        /// </summary>
        public static async System.Threading.Tasks.Task<List<CategoryModel>> GetCategoryies()
        {
            try
            {
                string uri = UrlHelper.GetCategoryUrl(isPost: true);

                HttpClient client = new HttpClient();
                var response = await client.PostAsync(new Uri(uri), null);

                if (response.IsSuccessStatusCode && ((int)response.StatusCode == 200))
                {
                    CommonModel model = JsonSerializer.ReadToObject<CommonModel>(response.Content.ToString());

                    if (model != null)
                    {
                        return model.res.category;
                    }
                }

                return null;
            }
            catch (Exception)
            {
                Logger.E(TAG, "GetCategoryies got an exception...");
                return null;
            }            
        }
    }
}
