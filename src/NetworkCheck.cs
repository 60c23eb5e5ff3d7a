namespace LookupsMobileAppV2
{
    /// <summary>
    /// Whether the phone has a network connection.
    /// </summary>
    public static class NetworkCheck
    {
        public static bool IsConnected()
        {
            return Connectivity.Current.NetworkAccess != NetworkAccess.None;
        }
    }
}
