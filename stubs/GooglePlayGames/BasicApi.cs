// Stand-in for Google Play Games' BasicApi: the client configuration and the status values the callers read.
namespace GooglePlayGames.BasicApi
{
    public enum UIStatus
    {
        NotAuthorized = -3
    }

    public enum DataSource
    {
        ReadNetworkOnly
    }

    // Nobody signs in, so no setting of the configuration changes anything.
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
