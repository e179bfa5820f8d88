// Stands in for Photon Chat's AuthenticationValues and CustomAuthenticationType: the credentials a
// chat client shows. UserId is the name the client is known by in the chat; the in-process chat
// accepts any credentials.
namespace ExitGames.Client.Photon.Chat
{
    public enum CustomAuthenticationType : byte
    {
        Custom = 0
    }

    public class AuthenticationValues
    {
        private string mAuthGetParameters = string.Empty;

        public CustomAuthenticationType AuthType { get; set; }

        public string UserId { get; set; }

        /// <summary>Appends one key=value pair to the query the custom authentication receives.</summary>
        public void AddAuthParameter(string key, string value)
        {
            string ampersand = mAuthGetParameters.Length == 0 ? string.Empty : "&";
            mAuthGetParameters = mAuthGetParameters + ampersand + System.Uri.EscapeDataString(key) + "=" + System.Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
