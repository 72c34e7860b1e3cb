namespace Zensator
{
    /// <summary>
    /// One instance of T, made on first use.
    /// </summary>
    public static class JSingleton<T> where T : class, new()
    {
        static T _instance;
        public static T Instance { get { return _instance ?? (_instance = new T()); } }
    }
}
