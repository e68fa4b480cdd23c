/// <summary>
/// A notice waiting to be shown: who it is from and what kind it is.
/// </summary>
public class Request
{
    public RequestEnum RequestType;
    public string UserId;
    public string FacebookId;
    public string ImageUrl;
    public string PlayerName;

    /// <summary>
    /// The name without its "#1234" tag.
    /// </summary>
    public string PlayerNameWithoutTag
    {
        get { return string.IsNullOrEmpty(PlayerName) ? string.Empty : PlayerName.Split('#')[0]; }
    }
}
