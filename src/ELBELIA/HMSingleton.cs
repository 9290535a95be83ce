using UnityEngine;

namespace ELBELIA
{
    /// <summary>
    /// Base for one shared instance per T, where T is the deriving class. An instance found in a
    /// scene is not marked DontDestroyOnLoad; only one created here is.
    /// </summary>
    public class HMSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        private static object _lock = new object();

        public static T Instance
        {
            get
            {
                // Returns null once quitting has started, so callers must handle null.
                if (applicationIsQuitting)
                {
                    return null;
                }
                
                // The lock makes concurrent first accesses find or create one instance between
                // them.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (T)FindObjectOfType(typeof(T));

                        if (_instance == null)
                        {
                            GameObject singleton = new GameObject("(singleton) " + typeof(T).ToString());
                            _instance = singleton.AddComponent<T>();
                            DontDestroyOnLoad(singleton);
                        }
                    }
                    
                    return _instance;
                }
            }
        }

        private static bool applicationIsQuitting = false;
        /// <summary>
        /// When Unity quits, it destroys objects in a random order.
        /// If any script calls Instance after it have been destroyed, 
        ///   it will create a buggy ghost object that will stay on the Editor scene
        ///   even after stopping playing the Application. Really bad!
        /// So, this was made to be sure we're not creating that buggy ghost object.
        /// Unity sends OnApplicationQuit before those destroys; an instance destroyed otherwise,
        ///   such as a scene-placed one on a scene load, leaves Instance to find or create another.
        /// </summary>
        private void OnApplicationQuit()
        {
            applicationIsQuitting = true;
        }
    }
}
