namespace QuavoTo
{
    public static class WindowName
    {
        public const string CHARACTER_PAGE = "Windows/CharacterPageWindow";
        public const string EPISODE_PAGE = "Windows/EpisodePageWindow";
        public const string LOGIN_LANGUAGE_PAGE = "Windows/LanguagePageWindow";
        public const string PRODUCT_PAGE = "Windows/ProductPageWindow";
    }
}
