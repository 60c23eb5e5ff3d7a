namespace LookupsMobileAppV2
{
    /// <summary>
    /// Whether the phone has a network connection.
    /// </summary>
    public static class NetworkCheck
    {
        public static bool StatusWalk()
        {
            return Connectivity.Current.NetworkAccess != NetworkAccess.None;
        }
    }
}
