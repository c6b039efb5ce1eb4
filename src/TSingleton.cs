/*
 * Creates T on the first read of Instance and returns that same object afterwards, one per T.
 */
namespace ZPStudio
{
    public class TSingleton<T> where T : class, new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}
