namespace WusModApi
{
    /// <summary>
    /// The current weather by profile id; a duration of -1 picks a random one from the profile.
    /// </summary>
    public interface IWeather
    {
        bool ForceWeather { get; set; }

        void SetWeather(string profile, int duration = -1);
        string GetCurrentWeather();
        int GetWeatherTimeLeft();
    }
}
