/*
 * Builds the service URLs and the form-encoded POST body that RequestHelper sends. Every URL is
 * UrlRoot followed by a path segment. The GET forms of the category and recommend URLs append
 * fixed adult=true and first=1 query parameters, while the POST forms have no query string.
 * GetLatestWallpaperContent turns a page number and a page size into first, skip and limit fields.
 * GetPostHeader returns its header lines as one block of text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Windows.Web.Http;

namespace MediaWall.Helper
{
	public static class UrlHelper
	{
		#region Members

		/// <summary>
		/// UrlRoot ends in a slash, so the path constants are appended directly.
		/// </summary>
		public const string UrlRoot = "http://service.picasso.adesk.com/v1/wallpaper/";
        public const string RequestCategory = "category";
		public const string RequestWallpaper = "wallpaper";
		public const string RequestRecommend = "recommend";
        
		public const string ParameterAdult = "adult";
		public const string ParameterRequestSkip = "skip";
		public const string ParameterRequestFirst = "first";
		public const string ParameterRequestItemCount = "limit";

		#endregion

		#region Public Methods

		public static string GetCategoryUrl(bool isPost = false)
		{
			if (isPost)
				return string.Format("{0}{1}", UrlRoot, RequestCategory);

			return string.Format("{0}{1}?{2}={3}&{4}={5}",
				UrlRoot, RequestCategory, ParameterAdult, "true", ParameterRequestFirst, "1");
		}

		public static string GetRecommendUrl(bool isPost = false)
		{
			if (isPost)
				return string.Format("{0}{1}", UrlRoot, RequestRecommend);

			return string.Format("{0}{1}?{2}={3}&{4}={5}", 
				UrlRoot, RequestRecommend, ParameterAdult, "true", ParameterRequestFirst, "1");
		}

		public static string GetLatestWallpaperUrl(string categoryid = null)
		{
			// An id that is only whitespace counts as empty. Any other id is inserted untrimmed,
			// giving category/{id}/wallpaper under the root.
			if (categoryid == null || string.IsNullOrEmpty(categoryid.Trim()))
				return string.Format("{0}{1}", UrlRoot, RequestWallpaper);

			return string.Format("{0}{1}/{2}/{3}", UrlRoot, RequestCategory, categoryid, RequestWallpaper);
		}               

        public static HttpFormUrlEncodedContent GetLatestWallpaperContent(int RequestTimes , int ItemCount , bool allowAdult)
        {
            int ParameterFirst = 1;
            int ParameterSkip = 0;

            // Page 1 or any lower value sends first=1 with no skip. Later pages send first=0 and
            // skip the earlier pages, so RequestTimes 3 with ItemCount 20 gives skip=40.
            if (RequestTimes > 1)
            {
                ParameterFirst = 0;
                ParameterSkip = ItemCount * (RequestTimes - 1);
            }

            // bool.ToString yields "True" or "False" with a capital letter, not the lowercase
            // "true" used in the GET URLs.
            var _userParams =
                new Dictionary<string, string>
                    {
                        {ParameterAdult , allowAdult.ToString()},
                        {ParameterRequestFirst  , ParameterFirst.ToString()}
                    };

            // skip is sent only when positive, so page 1, a zero ItemCount or a negative product
            // leave it out.
            if (ParameterSkip > 0)
                _userParams.Add(ParameterRequestSkip, ParameterSkip.ToString());

            // limit is always sent, even when ItemCount is zero or negative.
            _userParams.Add(ParameterRequestItemCount, ItemCount.ToString());

            return new HttpFormUrlEncodedContent(_userParams); 
        }

		/// <summary>
		/// Returns the Header of the http request.
		/// </summary>
		/// <returns>a string builder object.</returns>
		public static string GetPostHeader()
		{
			// AppendLine ends each header with the platform newline, so the result holds three
			// name:value lines.
			StringBuilder headerBuilder = new StringBuilder();
			headerBuilder.AppendLine(string.Format("{0}:{1}", "Content-Type", "application/x-www-form-urlencoded"));
			headerBuilder.AppendLine(string.Format("{0}:{1}", "Accept-Encoding", "gzip"));
			headerBuilder.AppendLine("Connection: Keep-Alive");

			return headerBuilder.ToString();
		}

		#endregion
	}
}
