using System;
using System.Net;

namespace ValroDor
{
    class SmsWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            // WebRequest.Timeout is in milliseconds, so 1000000 gives about 16.7 minutes before a
            // request times out.
            w.Timeout = 1000000;
            return w;
        }
    }
    class MyWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest w = base.GetWebRequest(uri);
            // The app's own reads and posts give up after 10 seconds, so a lost connection
            // reaches the pages' WebException handlers.
            w.Timeout = 10000;
            return w;
        }
    }
}
