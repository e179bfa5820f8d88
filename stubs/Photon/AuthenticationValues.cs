// Stands in for PUN classic's AuthenticationValues and CustomAuthenticationType (global namespace):
// the credentials a client shows when it connects. The in-process cloud accepts any.
public enum CustomAuthenticationType : byte
{
    Custom = 0
}

public class AuthenticationValues
{
    private string mAuthGetParameters = string.Empty;

    public CustomAuthenticationType AuthType { get; set; }

    /// <summary>Appends one key=value pair to the query the custom authentication receives.</summary>
    public void AddAuthParameter(string key, string value)
    {
        string ampersand = mAuthGetParameters.Length == 0 ? string.Empty : "&";
        mAuthGetParameters = mAuthGetParameters + ampersand + System.Uri.EscapeDataString(key) + "=" + System.Uri.EscapeDataString(value ?? string.Empty);
    }
}
