/*
 * Parses an HTTP request line such as "GET /sum?a=1&b=2 HTTP/1.1" into a method name from the path
 * and a dictionary of query parameters. A line that does not split into exactly three
 * space-separated parts leaves both unset.
 */
using System;
using System.Collections.Generic;

namespace ObtaTia.Channel.MicroHTTPServer
{
    public class Requesting
    {
        /// <summary>
        /// Stays null when the target has no query or an empty one.
        /// </summary>
        public Dictionary<string, string> queryString;

        #region prop

        public string RequareMethod { get; set; }

        public Dictionary<string, string> QueryString
        {
            get { return queryString; }
        } 
        #endregion

        public Requesting(string request)
        {
            string[] service = request.Split(' ');
            if (service.Length == 3)
            {
                service[0].ToUpper();
                string allRequest = service[1];

                // The two indexes differ unless both are -1, so this catches a target with neither
                // "/" nor "?".
                if (allRequest.IndexOf("/") - allRequest.IndexOf("?") == 0)
                {
                    queryString = null;
                    return;
                }

                if (allRequest.Contains("?"))
                {
                    // For "/sum?a=1&b=2" this yields "sum".
                    int methodStart = allRequest.IndexOf("/") + 1;
                    int methodEnd = allRequest.IndexOf("?");
                    RequareMethod = methodEnd >= methodStart
                        ? allRequest.Substring(methodStart, methodEnd - methodStart)
                        : string.Empty;
                }
                else
                {
                    // Without "/", IndexOf returns -1, so the whole target becomes the method.
                    RequareMethod = allRequest.Substring(allRequest.IndexOf("/") + 1);
                    queryString = null;
                    return;
                }

                allRequest = allRequest.Substring(allRequest.IndexOf("?") + 1);
                if (string.IsNullOrEmpty(allRequest))
                {
                    queryString = null;
                    return;
                }

                queryString = new Dictionary<string, string>();
                string[] pairs = allRequest.Split('&');
                try
                {
                    foreach (var pair in pairs)
                    {
                        // The key is the text before the first "=" and the value is the text up to
                        // any second "="; a repeated key keeps its last value.
                        queryString[pair.Split('=')[0]] = pair.Contains("=") ? pair.Split('=')[1] : string.Empty;
                    }
                }
                catch (Exception e)
                {
                    // Any exception replaces the method name with its message and drops the query.
                    RequareMethod = e.Message;
                    queryString = null;
                }

            }
        }

    }
}
