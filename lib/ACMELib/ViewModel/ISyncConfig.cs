namespace ACME.ViewModel
{
    /// <summary>
    /// A model's sync-group policy: SetConfig at start, SetConfigDefault after every connect.
    /// </summary>
    public interface ISyncConfig
    {
        void SetConfig(MainViewModel mainVm);

        void SetConfigDefault(MainViewModel mainVm, uint channelCount);
    }
}
