namespace QuavoTo
{
    public static class GAME_COMPONENT
    {
        public const string FADE_SCREEN_UI = "Game/FadeScreenUI";
        public const string LOADING_UI = "Game/LoadingUI";
    }
}
