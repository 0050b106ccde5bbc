/*
 * Deserialization target for the OAuth token reply in AccessToken.getAccessToken, which reads only
 * access_token.
 */
namespace MyTask.Model
{
    class Access_token
    {
        public string refresh_token { get; set; }

        public int expires_in { get; set; }

        public string access_token { get; set; }
    }
}
