namespace QuavoTo
{
    public static class ENGINE_V1_COMPONENT
    {
        public const string CHARACTER_CUSTOMIZATION_UI = "Engine/V1/CharacterCustomizationUI";
        public const string GAME_SETTING_UI = "Engine/V1/GameSettingUI";
        public const string GAME_TEXT_UI = "Engine/V1/GameTextUI";
        public const string GAME_UI = "Engine/V1/GameUI";
        public const string IN_GAME_DEBUG_UI = "Engine/V1/InGameDebugUI";
        public const string QUESTION_UI = "Engine/V1/QuestionUI";
    }
}
