namespace ValroDor
{
    // Sends a command to a bay controller and returns its answer.
    public static class Remote
    {
        public static string Send_WebService(string url, bool post)
        {
            using (var client = new MyWebClient())
            {
                return post ? client.UploadString(url, "") : client.DownloadString(url);
            }
        }
    }
}
