/*
 * Sends user feedback to a relay server and reads a feedback record back, both at the same host
 * and path. PostUserFeedback form-encodes the reply together with the user's nickname, device
 * details, app version and input language, while GetUserFeedback looks a record up by id. Each
 * call creates its own HttpClient, and empty input, a thrown request or a status other than 200 OK
 * yields null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Globalization;
using Windows.Web.Http;
using Shared.BaseClass;
using ObtaTia.Model;
using ObtaTia.ViewModel;

namespace ObtaTia.Utilities
{
    public class FeedbackHelper
    {
        private const string FEEDBACK_HOST = "https://relay.transfer.example";
        private const string URL_FEEDBACK = "/relayserver/feedback";

        public async Task<FeedbackModel> PostUserFeedback(string reply, string email = "")
		{
			// An empty or null reply returns null without any request being made.
			if (string.IsNullOrEmpty(reply))
				return null;

			List<KeyValuePair<string, string>> httpContent = new List<KeyValuePair<string, string>>();
			httpContent.Add(new KeyValuePair<string, string>("content", reply));
            // A null email is sent as an empty string, so the field is always present in the form.
            httpContent.Add(new KeyValuePair<string, string>("email",string.IsNullOrEmpty(email) ? string.Empty : email));			
			httpContent.Add(new KeyValuePair<string, string>("user_name", App.AppViewModel.UserNickName));
			httpContent.Add(new KeyValuePair<string, string>("device_id", DeviceInfos.Instance.DeviceID));
			httpContent.Add(new KeyValuePair<string, string>("device_model", DeviceInfos.Instance.DeviceModel));
            httpContent.Add(new KeyValuePair<string, string>("os_type", DeviceInfos.Instance.OSType));
            httpContent.Add(new KeyValuePair<string, string>("os_ver", DeviceInfos.Instance.OSVer.ToString()));
			httpContent.Add(new KeyValuePair<string, string>("app_id", "YOUR_APP_ID"));
			httpContent.Add(new KeyValuePair<string, string>("app_ver", DeviceInfos.Instance.AppVerString));
			// Only the first two characters of the input language tag are sent, so "en-US" becomes
			// "en".
			httpContent.Add(new KeyValuePair<string, string>("lang", Language.CurrentInputMethodLanguageTag.Substring(0, 2)));
			httpContent.Add(new KeyValuePair<string, string>("release_channel", "Windows Store"));

			var httpFormContent = new HttpFormUrlEncodedContent(httpContent);
            // A new GUID on each call makes every request URL distinct; its value is wrapped in
            // literal double quotes.
            var uri = new Uri(string.Format("{0}{1}?guid=\"{2}\"", FEEDBACK_HOST, URL_FEEDBACK, Guid.NewGuid().ToString()));
			var httpClient = new HttpClient();
			HttpResponseMessage response = null;
			try
			{
				response = await httpClient.PostAsync(uri, httpFormContent);
				if (!response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.Ok)
				{
					return null;
				}
			}
			catch (Exception)
			{
				return null;
			}

			// The body is parsed into a FeedbackModel only on exactly 200 OK; any other status
			// returns null.
			if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.Ok)
			{
                return JsonSerializer.ReadToObject<FeedbackModel>(response.Content.ToString());
			}
			return null;
		}    

		public async Task<FeedbackModel> GetUserFeedback(double feedbackId)
		{
            // Ids of zero or below return null without a request.
            if(feedbackId<=0)
                return null;
            
            var uri = new Uri(string.Format("{0}{1}?feedbackId={2}&guid=\"{3}\"", FEEDBACK_HOST, URL_FEEDBACK, feedbackId, Guid.NewGuid().ToString()));
			var httpClient = new HttpClient();
			HttpResponseMessage response = null;
			try
			{
				response = await httpClient.GetAsync(uri);
			}
			catch (Exception)
			{
				return null;
			}

			if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.Ok)
			{
                return JsonSerializer.ReadToObject<FeedbackModel>(response.Content.ToString());
			}
			return null;
		}
    }
}
