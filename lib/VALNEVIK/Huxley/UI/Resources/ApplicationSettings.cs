namespace VALNEVIK.Huxley.UI.Resources
{
    /// <summary>Program settings: map site addresses; {0} is the address, for directions {0} from and {1} to.</summary>
    public static class ApplicationSettings
    {
        public static string GoogleDirectionsUrl => "https://maps.google.com/maps?saddr={0}&daddr={1}";
        public static string GoogleMapsUrl => "https://maps.google.com/maps?q={0}";
    }
}
