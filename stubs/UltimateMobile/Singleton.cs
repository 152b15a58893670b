// Stand-in for Ultimate Mobile's singleton pattern (SA.Common.Pattern.Singleton<T>): one instance per type, made on first use.
namespace SA.Common.Pattern
{
    public abstract class Singleton<T> where T : Singleton<T>, new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = new T();
                return instance;
            }
        }
    }
}
