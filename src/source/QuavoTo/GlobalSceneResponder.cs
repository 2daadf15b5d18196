namespace QuavoTo
{
    /// <summary>
    /// シーンのロード完了をGlobalSceneManagerから受け取る
    /// </summary>
    public interface GlobalSceneResponder
    {
        void OnSceneLoaded(string sceneName);
    }
}
