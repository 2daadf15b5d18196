namespace QuavoTo
{
    public static class ModalName
    {
        public const string MODAL_AHEAD_READ = "Modals/ModalAheadRead";
        public const string MODAL_CHAPTER_LIST = "Modals/ModalChapterList";
        public const string MODAL_CHAPTER_RESTART = "Modals/ModalChapterRestart";
        public const string MODAL_CHAPTER_START = "Modals/ModalChapterStart";
        public const string MODAL_COMING_SOON = "Modals/ModalComingSoon";
        public const string MODAL_CONFIRM = "Modals/ModalConfirm";
        public const string MODAL_CONFIRM_WITH_TITLE = "Modals/ModalConfirmWithTitle";
        public const string MODAL_DEBUG = "Modals/ModalDebug";
        public const string MODAL_EPISODE_SELECT = "Modals/ModalEpisodeSelect";
        public const string MODAL_EPISODE_SETTING = "Modals/ModalEpisodeSetting";
        public const string MODAL_HEART_PRIZE = "Modals/ModalHeartPrize";
        public const string MODAL_INPUT = "Modals/ModalInput";
        public const string MODAL_LANGUAGE = "Modals/ModalLanguage";
        public const string MODAL_LOADING = "Modals/ModalLoading";
        public const string MODAL_MESSAGE = "Modals/ModalMessage";
        public const string MODAL_NEWS = "Modals/ModalNews";
        public const string MODAL_NOT_ENOUGH_RUBY = "Modals/ModalNotEnoughRuby";
        public const string MODAL_NOT_ENOUGH_TICKET = "Modals/ModalNotEnoughTicket";
        public const string MODAL_PRODUCT_SETTING = "Modals/ModalProductSetting";
        public const string MODAL_REVIEW = "Modals/ModalReview";
        public const string MODAL_RUBY_PRIZE = "Modals/ModalRubyPrize";
        public const string MODAL_SHOP = "Modals/ModalShop";
        public const string MODAL_USER_SETTING = "Modals/ModalUserSetting";
    }
}
