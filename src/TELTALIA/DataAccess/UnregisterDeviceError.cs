namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Why unregistering a device failed.
    /// </summary>
    public enum UnregisterDeviceError
    {
        UnknownError,
        NoInternetConnection,
        NoSuchDevice
    }
}
